using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Utils.CustomEventArgs;

namespace AlbeDor.Model.Entities.Nondrawable
{
    /// <summary>
    /// A named set of root scene objects that are shown or hidden and locked or unlocked together;
    /// the layer manager passes the layer's IsVisible and IsLocked on to its instances. Only the
    /// ids of the instances are saved and resolved back to objects in Load.
    /// </summary>
    public class Layer : LCLayeredObject, ISaveLoad
    {
        #region Events
        public event EventHandler<LayeredObjectsEventArgs> InstanceAdded;
        public event EventHandler<LayeredObjectsEventArgs> InstanceRemoved;
        #endregion

        #region Fields
        private readonly List<LCSceneObject> _instances;
        private readonly HashSet<LCSceneObject> _instanceSet;
        #endregion

        #region Constructors
        public Layer()
        {
            _instances = new List<LCSceneObject>();
            _instanceSet = new HashSet<LCSceneObject>();
            _savedInstances = Array.Empty<int>();
        }

        /// <summary>
        /// The default layer takes the scene objects that are on no other layer and cannot be
        /// removed.
        /// </summary>
        public Layer(bool isDefault) : this()
        {
            IsDefault = isDefault;
        }
        #endregion

        #region SaveLoad fields
        [SaveLoad]
        private int[] _savedInstances { get; set; }
        #endregion

        #region Public properties
        [SaveLoad]
        public bool IsDefault { get; private set; }

        /// <summary>
        /// Set by the layer manager; new objects go on the active layer.
        /// </summary>
        [SaveLoad]
        public bool IsActive { get; set; }

        public IReadOnlyList<LCSceneObject> Instances => _instances;
        #endregion

        #region Public methods
        /// <summary>
        /// Objects already on the layer are not added twice. InstanceAdded carries the objects
        /// actually added and is not raised when there are none.
        /// </summary>
        public void AddInstances(params LCSceneObject[] objects)
        {
            var added = objects.Where(x => x != null && _instanceSet.Add(x)).ToList();
            if (added.Count == 0) return;
            _instances.AddRange(added);
            InstanceAdded?.Invoke(this, new LayeredObjectsEventArgs(added));
        }

        /// <summary>
        /// InstanceRemoved carries the objects actually removed and is not raised when there are
        /// none.
        /// </summary>
        public void RemoveInstances(params LCSceneObject[] objects)
        {
            var removed = objects.Where(x => x != null && _instanceSet.Remove(x)).ToList();
            if (removed.Count == 0) return;
            _instances.RemoveAll(x => !_instanceSet.Contains(x));
            InstanceRemoved?.Invoke(this, new LayeredObjectsEventArgs(removed));
        }

        /// <summary>
        /// True only for an object put on the layer itself, not for its children.
        /// </summary>
        public bool Contains(LCSceneObject obj)
        {
            return obj != null && _instanceSet.Contains(obj);
        }
        #endregion

        #region ISaveLoad
        public void Save(string projectFolderPath)
        {
            _savedInstances = _instances.Select(x => x.Id).ToArray();
        }

        /// <summary>
        /// Ids without a loaded scene object are dropped.
        /// </summary>
        public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            var savedIds = new HashSet<int>(_savedInstances);
            var instances = primitives.OfType<LCSceneObject>()
                                      .Where(x => savedIds.Contains(x.Id))
                                      .ToArray();
            AddInstances(instances);
        }
        #endregion
    }
}
