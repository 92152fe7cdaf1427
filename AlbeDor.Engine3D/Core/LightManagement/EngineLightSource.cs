/*
 * Holds one light source's IES data, its path, influence bounds and section and dimension values,
 * together with a registry of placed instances of that light. Each instance is stored under an
 * index taken from a running counter. SceneObjectsToInstancesMap groups those indices under the
 * owning lamp's Id, so AddInstance, GetLightSourceInstances and RemoveInstance each have to keep
 * both dictionaries in step. Clear empties the registry and also drops the IES data, while
 * ClearInstances empties only the registry.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Mathematics;
using System.Collections.Generic;

namespace AlbeDor.Engine3D.Core.LightManagement
{
    public class EngineLightSource
    {
        public EngineLightSource(string iesPath, float[] iesData, BoundingBox influenceBounds, Node sceneObject, int numberOfSections, int primaryDimensionId, float primaryDimension)
        {
            Instances = new Dictionary<int, LightSourceInstance>();
            SceneObjectsToInstancesMap = new Dictionary<int, HashSet<int>>();
            IesPath = iesPath;
            IesData = iesData;
            InfluenceBounds = influenceBounds;
            SceneObject = sceneObject;
            NumberOfSections = numberOfSections;
            PrimaryDimensionId = primaryDimensionId;
            PrimaryDimension = primaryDimension;
        }

        public float[] IesData { get; private set; }
        /// <summary>
        /// The constructor takes these three as ints and stores them as floats, so an argument of 3
        /// reads back as 3f.
        /// </summary>
        public float NumberOfSections { get; }
        public float PrimaryDimensionId { get; }
        public float PrimaryDimension { get; }
        public Node SceneObject { get; set; }
        public BoundingBox InfluenceBounds { get; set; }
        public Dictionary<int, LightSourceInstance> Instances { get; }
        public Dictionary<int, HashSet<int>> SceneObjectsToInstancesMap { get; }
        public string IesPath { get; }

        /// <summary>
        /// Clear and ClearInstances do not reset this counter, so indices keep rising and are not
        /// reused after a clear.
        /// </summary>
        private volatile int _nextInstanceIndex;

        public void Clear()
        {
            Instances.Clear();

            foreach ((int _, HashSet<int> instances) in SceneObjectsToInstancesMap)
            {
                instances.Clear();
            }

            SceneObjectsToInstancesMap.Clear();
            IesData = null;
        }

        public void AddInstance(LightSource lamp, LightSourceInstance lightSourceInstance)
        {
            // Post-increment: the first instance gets index 0, the next gets 1, and so on.
            int instanceIndex = _nextInstanceIndex++;
            Instances.Add(instanceIndex, lightSourceInstance);

            // When the lamp is new, TryGetValue leaves instances null and a fresh set already
            // holding the index is stored. The null-conditional add below then does nothing, so
            // the index is never added twice. For a known lamp, the index is added to its existing
            // set.
            if (!SceneObjectsToInstancesMap.TryGetValue(lamp.Id, out HashSet<int> instances))
            {
                SceneObjectsToInstancesMap.Add(lamp.Id, new HashSet<int>() { instanceIndex });
            }

            instances?.Add(instanceIndex);
        }

        public List<LightSourceInstance> GetLightSourceInstances(int sceneObjectId)
        {
            // An unknown scene object id yields an empty list, not null.
            if (!SceneObjectsToInstancesMap.TryGetValue(sceneObjectId, out HashSet<int> instances))
            {
                return new List<LightSourceInstance>();
            }

            List<LightSourceInstance> lightSourceInstances = new List<LightSourceInstance>(instances.Count);

            foreach (int instanceIndex in instances)
            {
                // Relies on both maps being in step: an index that is still mapped but missing
                // from Instances makes this indexer throw KeyNotFoundException.
                LightSourceInstance lightSourceInstance = Instances[instanceIndex];
                lightSourceInstances.Add(lightSourceInstance);
            }

            return lightSourceInstances;
        }

        /// <summary>
        /// Removes every instance registered under the lamp's Id, not just one. An unknown lamp is
        /// ignored.
        /// </summary>
        public void RemoveInstance(LightSource lamp)
        {
            if (!SceneObjectsToInstancesMap.TryGetValue(lamp.Id, out HashSet<int> instances))
            {
                return;
            }

            foreach (int instanceIndex in instances)
            {
                Instances.Remove(instanceIndex);
            }

            instances.Clear();
            SceneObjectsToInstancesMap.Remove(lamp.Id);
        }

        /// <summary>
        /// Unlike Clear, this keeps IesData, so the light can be placed again without reloading its
        /// data.
        /// </summary>
        public void ClearInstances()
        {
            Instances.Clear();

            foreach (HashSet<int> ids in SceneObjectsToInstancesMap.Values)
            {
                ids.Clear();
            }

            SceneObjectsToInstancesMap.Clear();
        }
    }
}
