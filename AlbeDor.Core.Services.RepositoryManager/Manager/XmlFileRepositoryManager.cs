/*
 * Keeps the repository items of one XML file in four typed in-memory lists and converts them to
 * and from XML. FillCache reads the root element's children, builds an item through FromXml for
 * each recognised element name, sets the file's folder as its resources path, and sorts it into
 * its list. Edits then work on the lists alone until Save rebuilds the document under an
 * Equipments root and writes it over DbFilePath. The file name is derived from DbFilePath, and
 * RepositoryDirectoryManager finds files by that name.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;

namespace AlbeDor.Core.Services.RepositoryManager.Manager
{
    public class XmlFileRepositoryManager : IRepositoryFileManager
    {
        /// <summary>
        /// One list per item kind; add, load and replace put each item into the list for its
        /// runtime type.
        /// </summary>
        private readonly List<RepositorySceneObject> _sceneObjects = [];
        private readonly List<RepositoryLamp> _lamps = [];
        private readonly List<RepositoryMotionSensor> _motionSensors = [];
        private readonly List<RepositoryLightSensor> _lightSensors = [];

        /// <summary>
        /// The name is the last part of the path, so Db/Lamps.xml gives Lamps.xml. An unset path
        /// makes GetFileName return null, which becomes an empty string so name comparisons do not
        /// throw.
        /// </summary>
        public string DbFileName => Path.GetFileName(DbFilePath) ?? string.Empty;
        public string DbFilePath { get; set; }

        public void AddObjectsToRepository(params RepositoryItem[] objs)
        {
            foreach (var obj in objs)
            {
                // Cases are tried in order and the first match wins. Null entries and unhandled
                // types match nothing and are silently skipped.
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
            // Removes the first entry equal to the item from its type's list; an absent item or an
            // unhandled type is a no-op.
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
            // Compare returns zero or more when the current item is as new or newer, so only a
            // strictly newer replacement passes. If both are dated 09:00 the method returns; a new
            // item dated 09:05 goes on.
            if (DateTime.Compare(currentRepositoryItem.DateAdded, newRepositoryItem.DateAdded) >= 0)
            {
                return;
            }

            // The new item goes to the end of the list after the old one is removed. A current
            // item matching none of the three cases, or one not in the cache, is left as it is.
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

        public void ClearCache()
        {
            // Only memory is cleared; the file keeps its content until Save overwrites it.
            _lamps.Clear();
            _lightSensors.Clear();
            _motionSensors.Clear();
            _sceneObjects.Clear();
        }

        public void FillCache()
        {
            // Clearing before reading keeps reloads from duplicating items, and a missing file
            // leaves the cache empty.
            _lamps.Clear();
            _lightSensors.Clear();
            _motionSensors.Clear();
            _sceneObjects.Clear();

            if (!File.Exists(DbFilePath))
            {
                return;
            }

            // Every loaded item gets the folder holding this file as its ResourcesFolderPath.
            var repositoryFolder = Path.GetDirectoryName(DbFilePath);
            // XDocument.Load throws on unreadable XML; the lists are already empty by then, and
            // the exception reaches the caller.
            var root = XDocument.Load(DbFilePath).Root;
            if (root == null)
            {
                return;
            }

            // Only direct children of the root are read. They are matched by local name, so any
            // XML namespace is ignored, and elements with other names are skipped.
            foreach (var element in root.Elements())
            {
                if (element.Name.LocalName.Equals("RepositoryLamp"))
                {
                    var lamp = new RepositoryLamp();
                    lamp.FromXml(element);
                    lamp.ResourcesFolderPath = repositoryFolder;
                    _lamps.Add(lamp);
                }
                else if (element.Name.LocalName.Equals("RepositoryLightSensor"))
                {
                    var lightSensor = new RepositoryLightSensor();
                    lightSensor.FromXml(element);
                    lightSensor.ResourcesFolderPath = repositoryFolder;
                    _lightSensors.Add(lightSensor);
                }
                else if (element.Name.LocalName.Equals("RepositoryMotionSensor"))
                {
                    // Like the other kinds, motion sensors get their ResourcesFolderPath here.
                    var motionSensor = new RepositoryMotionSensor();
                    motionSensor.FromXml(element);
                    motionSensor.ResourcesFolderPath = repositoryFolder;
                    _motionSensors.Add(motionSensor);
                }
                else if (element.Name.LocalName.Equals("RepositorySceneObject"))
                {
                    var sceneObject = new RepositorySceneObject();
                    sceneObject.FromXml(element);
                    sceneObject.ResourcesFolderPath = repositoryFolder;
                    _sceneObjects.Add(sceneObject);
                }
            }
        }

        public void Save()
        {
            var repositoryItems = GetCache();
            // Only items implementing ISaveLoadXml are written. Any other cached item is left out
            // of the file and so is absent after the next FillCache.
            var saveLoadXmls = repositoryItems.OfType<ISaveLoadXml>();

            // FillCache does not check the root name and reads the children of any root. To load
            // again, each child must carry one of the four element names it recognises.
            var equipments = new XElement("Equipments");
            foreach (var saveLoadXml in saveLoadXmls)
            {
                equipments.Add(saveLoadXml.ToXml());
            }

            var dbFolderPath = Path.GetDirectoryName(DbFilePath);
            LCFileManager.CreateIfNotExist(dbFolderPath, FileAttributes.Directory);

            var xDoc = new XDocument(equipments);
            // XDocument.Save overwrites any existing file at DbFilePath.
            xDoc.Save(DbFilePath);
        }

        public IEnumerable<RepositoryItem> GetCache()
        {
            // A fresh list is built on each call, ordered lamps, motion sensors, light sensors,
            // scene objects, which is also the element order Save writes.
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
            // Matches Name without regard to case within the list chosen by T, returning the first
            // hit or null.
            return items.FirstOrDefault(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }

        public RepositoryItem GetRepositoryItemByIdFromCache(Guid id)
        {
            // Lists are searched in the order lamps, light sensors, motion sensors, then scene
            // objects. The first id match wins, and the result is null if none matches.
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
            // Exact type checks pick the list, and any other T, RepositoryItem included, reads the
            // scene-object list filtered by OfType. The sequence is deferred over the live list,
            // so it reflects later edits and must not be enumerated while the cache changes.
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
