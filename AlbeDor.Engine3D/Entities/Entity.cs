using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using AlbeDor.CommonEntities.Cache;

namespace AlbeDor.Engine3D.Entities
{
    /// <summary>
    /// Something the engine draws: one geometry (EngineDrawingData) shown once per instance.
    /// Instances are keyed by the caller's index; a new entity starts with one hidden instance at
    /// key 0, placed at the origin.
    /// </summary>
    public class Entity
    {
        private static int _lastId;

        public Entity()
        {
            Id = Interlocked.Increment(ref _lastId);
            SceneObjectName = string.Empty;
            EngineDrawingData = new EngineDrawingData();
            Instances = new Dictionary<int, InstanceData>();
            Instances.Add(0, new InstanceData(InstanceData.DefaultPosition, InstanceData.DefaultOrientation, InstanceData.DefaultScale));
        }

        /// <summary>
        /// Unique in the process; the renderer keys its graphic objects by it.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Name the render passes filter by (e.g. "GRID", "AXES3D").
        /// </summary>
        public string SceneObjectName { get; private set; }

        public EngineDrawingData EngineDrawingData { get; }

        public Dictionary<int, InstanceData> Instances { get; }

        public void SetSceneObjectName(string sceneObjectName)
        {
            SceneObjectName = sceneObjectName;
        }

        /// <summary>
        /// Adds under the next free key (one above the highest) and returns that key.
        /// </summary>
        public virtual int AddInstance(InstanceData instanceData)
        {
            var key = Instances.Count == 0 ? 0 : Instances.Keys.Max() + 1;
            Instances[key] = instanceData;
            return key;
        }

        /// <summary>
        /// Adds or replaces the instance under the given key.
        /// </summary>
        public void AddInstance(int key, InstanceData instanceData)
        {
            Instances[key] = instanceData;
        }

        public virtual void DeleteAllInstances()
        {
            Instances.Clear();
        }

        /// <summary>
        /// Applies to the instances held now; instances added later keep their own flag.
        /// </summary>
        public virtual void SetTransparent(bool isTransparent)
        {
            foreach (var instance in Instances.Values)
            {
                instance.Transparent = isTransparent;
            }
        }

        public void ShowAllInstances()
        {
            foreach (var instance in Instances.Values)
            {
                instance.Visible = true;
            }
        }

        public void HideAllInstances()
        {
            foreach (var instance in Instances.Values)
            {
                instance.Visible = false;
            }
        }

        public void ShowInstance(int instanceId) => UpdateInstanceVisibility(instanceId, true);

        public void HideInstance(int instanceId) => UpdateInstanceVisibility(instanceId, false);

        public void HighlightInstance(int instanceId)
        {
            if (Instances.TryGetValue(instanceId, out var instance)) instance.Highlighted = true;
        }

        public void UnhighlightInstance(int instanceId)
        {
            if (Instances.TryGetValue(instanceId, out var instance)) instance.Highlighted = false;
        }

        /// <summary>
        /// The instance's own position, relative to its parent; false for an unknown key.
        /// </summary>
        public bool GetInstancePosition(int instanceId, out Vector3 position)
        {
            if (Instances.TryGetValue(instanceId, out var instance))
            {
                position = instance.Position;
                return true;
            }

            position = Vector3.Zero;
            return false;
        }

        /// <summary>
        /// The Update methods ignore an unknown key.
        /// </summary>
        public void UpdateInstanceVisibility(int instanceId, bool visible)
        {
            if (Instances.TryGetValue(instanceId, out var instance)) instance.Visible = visible;
        }

        public void UpdateInstancePosition(int instanceId, Vector3 position)
        {
            if (Instances.TryGetValue(instanceId, out var instance)) instance.Position = position;
        }

        public void UpdateInstanceOrientation(int instanceId, Quaternion orientation)
        {
            if (Instances.TryGetValue(instanceId, out var instance)) instance.Orientation = orientation;
        }

        public void UpdateInstanceScale(int instanceId, Vector3 scale)
        {
            if (Instances.TryGetValue(instanceId, out var instance)) instance.Scale = scale;
        }

        public void UpdateInstanceParentPosition(int instanceId, Vector3 position)
        {
            if (Instances.TryGetValue(instanceId, out var instance)) instance.ParentPosition = position;
        }

        public void UpdateInstanceParentOrientation(int instanceId, Quaternion orientation)
        {
            if (Instances.TryGetValue(instanceId, out var instance)) instance.ParentOrientation = orientation;
        }

        public void UpdateInstanceParentScale(int instanceId, Vector3 scale)
        {
            if (Instances.TryGetValue(instanceId, out var instance)) instance.ParentScale = scale;
        }
    }
}
