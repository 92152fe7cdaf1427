/*
 * Adds lock and visibility flags to an LCObject, plus flags that enable each of those features,
 * each with its own change event. Every setter compares first and raises its event only on a real
 * change, so handlers never see redundant notifications. The two feature-enabled properties are
 * virtual and go through public Raise methods, so overriding code can raise those events itself.
 */
using System;
using AlbeDor.CommonEntities.Attributes;

namespace AlbeDor.Model.Entities.Base
{
    /// <summary>
    /// This is LCObject, that can be Hidden or Locked.
    /// Default: IsLockFeatureEnabled = true, IsVisibleFeatureEnabled = true
    /// </summary>
    public abstract class LCLayeredObject : LCObject
    {
        #region Events
        public event EventHandler IsLockedChanged;
        public event EventHandler IsLockFeatureEnabledChanged;
        public event EventHandler IsVisibleChanged;
        public event EventHandler IsVisibleFeatureEnabledChanged;
        #endregion

        #region Private fields
        private bool _isLocked;
        /// <summary>
        /// Objects start visible and unlocked.
        /// </summary>
        private bool _isVisible = true;
        private bool _isLockFeatureEnabled = true;
        private bool _isVisibleFeatureEnabled = true;
        #endregion

        #region Constructors
        protected LCLayeredObject()
        { }
        #endregion

        #region Public properties

        [SaveLoad]
        public bool IsLocked
        {
            get => _isLocked;
            set
            {
                if (_isLocked != value)
                {
                    _isLocked = value;
                    IsLockedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// An override that bypasses this setter should call RaiseIsLockFeatureEnabledChanged so
        /// subscribers still learn of the change.
        /// </summary>
        public virtual bool IsLockFeatureEnabled
        {
            get => _isLockFeatureEnabled;
            set
            {
                if (_isLockFeatureEnabled != value)
                {
                    _isLockFeatureEnabled = value;
                    RaiseIsLockFeatureEnabledChanged();
                }
            }
        }

        /// <summary>
        /// Public so an override, or code that changes what the getter returns, can notify
        /// subscribers without going through the setter.
        /// </summary>
        public void RaiseIsLockFeatureEnabledChanged()
        {
            IsLockFeatureEnabledChanged?.Invoke(this, EventArgs.Empty);
        }

        [SaveLoad]
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    IsVisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same override rule as IsLockFeatureEnabled, using RaiseIsVisibleFeatureEnabledChanged.
        /// </summary>
        public virtual bool IsVisibleFeatureEnabled
        {
            get => _isVisibleFeatureEnabled;
            set
            {
                if (_isVisibleFeatureEnabled != value)
                {
                    _isVisibleFeatureEnabled = value;
                    RaiseIsVisibleFeatureEnabledChanged();
                }
            }
        }
        public void RaiseIsVisibleFeatureEnabledChanged()
        {
            IsVisibleFeatureEnabledChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
