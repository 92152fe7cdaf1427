using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Attributes;

namespace AlbeDor.Model.Entities.Base
{
    /// <summary>
    /// Base of every object a manager registers: an id unique within its manager and a name. Id and
    /// Name are saved; a parent is given by the derived types.
    /// </summary>
    public abstract class LCObject
    {
        #region Events
        /// <summary>
        /// Raised when Name, or anything else the displayed name is built from, changes.
        /// </summary>
        public event EventHandler NameChanged;
        #endregion

        #region Private fields
        private string _name;
        #endregion

        #region Constructors
        protected LCObject()
        { }
        #endregion

        #region Public properties
        [SaveLoad]
        public int Id { get; set; }

        [SaveLoad]
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnNameChanged();
                }
            }
        }

        /// <summary>
        /// The name shown to the user; types that decorate it (a count, a position) override this.
        /// </summary>
        public virtual string DisplayName => Name;

        /// <summary>
        /// Id of the parent object, 0 for none.
        /// </summary>
        public virtual int ParentId => 0;
        #endregion

        #region Public methods
        /// <summary>
        /// Every descendant of type T, not this object itself. An object without children gives an
        /// empty list.
        /// </summary>
        public virtual List<T> GetAllChildren<T>() where T : LCObject
        {
            return new List<T>();
        }

        /// <summary>
        /// This object, when it is a T, followed by GetAllChildren.
        /// </summary>
        public List<T> GetAllLCObjects<T>() where T : LCObject
        {
            var result = new List<T>();
            if (this is T self)
            {
                result.Add(self);
            }
            result.AddRange(GetAllChildren<T>());
            return result;
        }
        #endregion

        #region Protected methods
        protected void OnNameChanged()
        {
            NameChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
