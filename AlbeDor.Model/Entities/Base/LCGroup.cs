/*
 * Keeps a duplicate-free set of LCObject-derived members and persists it as their Ids. Change is
 * the one mutation path and raises Changed. Save flattens members to Ids. Load resolves those Ids
 * against the loaded primitives of type T and merges the matches in through Change, so the
 * referenced objects must already be in the list Load receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.Model.Entities.Base
{
    public abstract class LCGroup<T> : LCObject, ISaveLoad
        where T : LCObject
    {
        #region Events
        public event EventHandler Changed;
        #endregion

        #region Fields
        private List<T> _entities;
        #endregion

        #region Constructors
        protected LCGroup()
        {
            _entities = new List<T>();
            // Empty saved Ids mean Load on a group that was never saved resolves nothing.
            _savedEntities = new int[]{};
        }

        protected LCGroup(List<T> entities) : this()
        {
            _entities = entities;
        }

        protected LCGroup(int id, string name, int[] entities)
        {
            Id = id;
            Name = name;
            _entities = new List<T>();
            _savedEntities = entities;
        }
        #endregion

        #region SaveLoad fields
        [SaveLoad]
        private int[] _savedEntities { get; set; }
        #endregion

        #region Public properties
        public IReadOnlyList<T> Entities => _entities;
        #endregion

        #region Public mehods
        public void Change(IEnumerable<T> add, IEnumerable<T> remove)
        {
            // Except and Union both drop duplicates under T's equality, so an item that appears in
            // both add and remove ends up present.
            _entities = _entities.Except(remove)
                                 .Union(add)
                                 .ToList();

            // Raised on every call, even when membership did not change.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public bool ContainsAll(IEnumerable<T> entities)
        {
            // An empty input returns true.
            return !entities.Except(_entities)
                .Any();
        }
        #endregion

        #region ISaveLoad
        public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            IEnumerable<T> entities = primitives.OfType<T>()
                                                .Where(a => _savedEntities.Contains(a.Id));

            Change(entities, Array.Empty<T>());
        }
        public void Save(string projectFolderPath) { _savedEntities = _entities.Select(x => x.Id).ToArray(); }
        #endregion
    }
}
