/*
 * Keeps the repository items of one JSON file in four typed in-memory lists: lamps, motion
 * sensors, light sensors and scene objects. FillCache loads the file at DbFilePath through the
 * serialization manager and sorts the items into those lists. Add, delete and replace then edit
 * only the lists, and nothing reaches disk until Save serializes the combined cache over the whole
 * file. DbFilePath must be set before FillCache or Save, since both use it directly.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Serialization;

namespace AlbeDor.Core.Services.RepositoryManager.Manager
{
    public class JsonFileRepositoryManager : IRepositoryFileManager
    {
        /// <summary>
        /// Each add or load puts an item into one of these lists, chosen by its runtime type.
        /// </summary>
        private readonly List<RepositorySceneObject> _sceneObjects = [];
        private readonly List<RepositoryLamp> _lamps = [];
        private readonly List<RepositoryMotionSensor> _motionSensors = [];
        private readonly List<RepositoryLightSensor> _lightSensors = [];
        private readonly ISerializationManager _serializationManager;

        public JsonFileRepositoryManager(ISerializationManager serializationManager)
        {
            // Passing null fails here rather than at the first load or save, which both need the
            // serializer.
            _serializationManager = serializationManager ?? throw new ArgumentNullException(nameof(serializationManager));
        }

        /// <summary>
        /// The name is a constant and does not follow DbFilePath, so every instance reports the
        /// same name whatever file it reads and writes.
        /// </summary>
        public string DbFileName => "RepositoryDataBase.json";
        public string DbFilePath { get; set; }

        public void AddObjectsToRepository(params RepositoryItem[] objs)
        {
            foreach (var obj in objs)
            {
                // Cases are tried in order and the first match wins, so an object that fits
                // several patterns goes into the earliest list only. Null entries and objects of
                // any other type match no case and are dropped without error, and continue moves
                // on to the next object.
                switch (obj)
                {
                    case RepositoryLamp lamp:
                        _lamps.Add(lamp);
                        continue;
                    case RepositoryMotionSensor motionSensor:
                        _motionSensors.Add(motionSensor);
                        continue;
                    case RepositoryLightSensor lightSensor:
                        _lightSensors.Add(lightSensor);
                        continue;
                    case RepositorySceneObject sceneObject:
                        _sceneObjects.Add(sceneObject);
                        continue;
                }
            }
        }

        public void DeleteRepositoryItem(RepositoryItem repositoryItem)
        {
            // Removal uses the list's equality check and drops only the first equal entry; an
            // absent item, or one of no handled type, leaves the cache unchanged.
            if (repositoryItem is RepositoryLamp lamp)
            {
                _lamps.Remove(lamp);
            }
            else if (repositoryItem is RepositoryMotionSensor motionSensor)
            {
                _motionSensors.Remove(motionSensor);
            }
            else if (repositoryItem is RepositoryLightSensor lightSensor)
            {
                _lightSensors.Remove(lightSensor);
            }
            else if (repositoryItem is RepositorySceneObject sceneObject)
            {
                _sceneObjects.Remove(sceneObject);
            }
        }

        public void ReplaceRepositoryItem(RepositoryItem currentRepositoryItem, RepositoryItem newRepositoryItem)
        {
            // Here the replacement is skipped unless the new item is strictly newer, the same test
            // as the XML manager.
            if (currentRepositoryItem.DateAdded >= newRepositoryItem.DateAdded)
            {
                // Equal timestamps also return here: a current item at 10:00 with a new one at
                // 10:00 keeps the old item, while a new one at 10:01 goes on to the swap.
                return;
            }

            // The new item is appended after the old one is removed, so it moves to the end of its
            // list. An old item not found in its list, or a current item matching none of the
            // three cases, leaves the cache unchanged.
            switch (currentRepositoryItem)
            {
                case RepositoryLamp lamp:
                    if (_lamps.Contains(lamp))
                    {
                        _lamps.Remove(lamp);
                        _lamps.Add(newRepositoryItem as RepositoryLamp);
                    }

                    break;
                case RepositoryLightSensor lightSensor:
                    if (_lightSensors.Contains(lightSensor))
                    {
                        _lightSensors.Remove(lightSensor);
                        _lightSensors.Add(newRepositoryItem as RepositoryLightSensor);
                    }

                    break;
                case RepositoryMotionSensor motionSensor:
                    if (_motionSensors.Contains(motionSensor))
                    {
                        _motionSensors.Remove(motionSensor);
                        _motionSensors.Add(newRepositoryItem as RepositoryMotionSensor);
                    }

                    break;
            }
        }

        /// <summary>
        /// Empties only the in-memory lists; the file is untouched until Save, which would then
        /// write an empty collection.
        /// </summary>
        public void ClearCache()
        {
            _lamps.Clear();
            _lightSensors.Clear();
            _motionSensors.Clear();
            _sceneObjects.Clear();
        }

        public void FillCache()
        {
            // Clearing first makes a reload replace the cache instead of adding duplicates. A
            // missing file then leaves an empty cache rather than stale items.
            _lamps.Clear();
            _lightSensors.Clear();
            _motionSensors.Clear();
            _sceneObjects.Clear();

            if (!File.Exists(DbFilePath))
            {
                return;
            }

            var bytes = File.ReadAllBytes(DbFilePath);
            // The whole file is read and deserialized as one list of base items. Entries that come
            // back as none of the four handled types are skipped by the switch below.
            var repositoryItems = _serializationManager.Deserialize<List<RepositoryItem>>(bytes);

            foreach (var repositoryItem in repositoryItems)
            {
                switch (repositoryItem)
                {
                    case RepositoryLamp lamp:
                        _lamps.Add(lamp);
                        break;
                    case RepositoryLightSensor lightSensor:
                        _lightSensors.Add(lightSensor);
                        break;
                    case RepositoryMotionSensor motionSensor:
                        _motionSensors.Add(motionSensor);
                        break;
                    case RepositorySceneObject sceneObject:
                        _sceneObjects.Add(sceneObject);
                        break;
                }
            }
        }

        public void Save()
        {
            // The file receives the combined cache in the order lamps, motion sensors, light
            // sensors, then scene objects, and WriteAllBytes replaces any existing content.
            var cachedItems = GetCache();
            var bytes = _serializationManager.Serialize(cachedItems, SerializerSettingsVersions.Version1);

            File.WriteAllBytes(DbFilePath, bytes);
        }

        public IEnumerable<RepositoryItem> GetCache()
        {
            // A new list is built on each call, so callers can change the result without touching
            // the cache, though the items in it are the cached instances.
            var cache = new List<RepositoryItem>();

            cache.AddRange(_lamps);
            cache.AddRange(_motionSensors);
            cache.AddRange(_lightSensors);
            cache.AddRange(_sceneObjects);

            return cache;
        }

        public T GetRepositoryItem<T>(string name) where T : RepositoryItem
        {
            var items = GetRepositoryItems<T>();
            // Matching ignores case, so "Lamp1" and "LAMP1" are the same name. The first match in
            // list order is returned, or null when none matches.
            return items.FirstOrDefault(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }

        public RepositoryItem GetRepositoryItemByIdFromCache(Guid id)
        {
            // Lists are searched in the order lamps, light sensors, motion sensors, scene objects.
            // The first item with the id is returned, and null means no list holds it.
            RepositoryItem item = _lamps.FirstOrDefault(x => x.Id == id);
            if (item != null)
            {
                return item;
            }

            item = _lightSensors.FirstOrDefault(x => x.Id == id);
            if (item != null)
            {
                return item;
            }

            item = _motionSensors.FirstOrDefault(x => x.Id == id);
            if (item != null)
            {
                return item;
            }

            item = _sceneObjects.FirstOrDefault(x => x.Id == id);
            return item;
        }

        public IEnumerable<T> GetRepositoryItems<T>() where T : RepositoryItem
        {
            // T is compared by exact type, so a request for RepositoryItem itself or any other
            // type falls through to the scene-object list and returns only the scene objects of
            // that type. OfType is lazy, so the result reads the live list, and changing the cache
            // while enumerating it throws.
            if (typeof(T) == typeof(RepositoryMotionSensor))
            {
                return _motionSensors.OfType<T>();
            }

            if (typeof(T) == typeof(RepositoryLightSensor))
            {
                return _lightSensors.OfType<T>();
            }

            if (typeof(T) == typeof(RepositoryLamp))
            {
                return _lamps.OfType<T>();
            }

            return _sceneObjects.OfType<T>();
        }
    }
}
