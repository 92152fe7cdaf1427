using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using System;
using System.Collections.Generic;

namespace AlbeDor.Model.Entities.Playing
{
    /// <summary>
    /// Anything that can be played on the scenario timeline: a scenario, a task, a unit, a track,
    /// a transition or an effect. Ticks are milliseconds from the entity's own start. The level of
    /// a frame ramps up over RiseTime, down over the last FadeTime ticks and is scaled by
    /// DimmingLevel; levels multiply down the tree.
    /// </summary>
    public abstract class PlayingEntity : LCObject, IPlayingEntity, ISaveLoad, IClone
    {
        #region Events
        public event EventHandler TotalTicksChanged;
        public event EventHandler RiseTimeChanged;
        public event EventHandler FadeTimeChanged;
        public event EventHandler DimmingLevelChanged;
        public event EventHandler UpdateRequested;
        public event EventHandler ParentIdChanged;
        #endregion

        #region Fields
        /// <summary>
        /// Parent id as saved, or as given to a constructor before the parent object is known.
        /// </summary>
        protected int _parentId;
        private IPlayingEntity _parent;
        private long _totalTicks;
        private long _riseTime;
        private long _fadeTime;
        private float _dimmingLevel = 1f;
        #endregion

        #region Properties
        public IPlayingEntity Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                if (value != null)
                {
                    _parentId = value.Id;
                    ParentIdChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public override int ParentId => _parent?.Id ?? _parentId;

        /// <summary>
        /// Read on save from the parent object, written back on load.
        /// </summary>
        [SaveLoad]
        private int SavedParentId
        {
            get => ParentId;
            set => _parentId = value;
        }

        /// <summary>
        /// Effects and transitions keep their own length; containers override the getter with the
        /// length of what they hold.
        /// </summary>
        [SaveLoad]
        public virtual long TotalTicks
        {
            get => _totalTicks;
            set
            {
                if (_totalTicks == value) return;
                _totalTicks = value;
                RaiseTotalTicksChanged();
            }
        }

        [SaveLoad]
        public long RiseTime
        {
            get => _riseTime;
            set => SetAndRaise(ref _riseTime, value, RiseTimeChanged);
        }

        [SaveLoad]
        public long FadeTime
        {
            get => _fadeTime;
            set => SetAndRaise(ref _fadeTime, value, FadeTimeChanged);
        }

        [SaveLoad]
        public float DimmingLevel
        {
            get => _dimmingLevel;
            set => SetAndRaise(ref _dimmingLevel, value, DimmingLevelChanged);
        }
        #endregion

        #region Frames
        /// <summary>
        /// calculateDefaultImage asks for the whole raster (the preview picture) rather than the
        /// lamp points only. riseOrFadeLevel is the level handed down by the parent.
        /// </summary>
        public abstract bool TryGetFrame(long tick, out ScenarioFrame frame, bool calculateDefaultImage, float riseOrFadeLevel);

        /// <summary>
        /// The frame for playing out (export, video): lamp points only, full level.
        /// </summary>
        public bool TryGetFrame(long tick, out ScenarioFrame frame)
        {
            return TryGetFrame(tick, out frame, false, 1f);
        }

        /// <summary>
        /// tick is relative to the entity's start. The level ramps up over RiseTime and down over
        /// the last FadeTime ticks, and rise wins where they overlap. Example: RiseTime 100 at tick
        /// 25 gives 0.25 * DimmingLevel; TotalTicks 1000, FadeTime 200 at tick 900 gives 0.5 *
        /// DimmingLevel.
        /// </summary>
        protected float GetLevelByRiseAndFade(long tick)
        {
            if (RiseTime > 0 && RiseTime > tick)
                return (float)tick / RiseTime * DimmingLevel;
            if (FadeTime > 0 && TotalTicks - FadeTime < tick)
                return (float)(TotalTicks - tick) / FadeTime * DimmingLevel;
            return DimmingLevel;
        }

        /// <summary>
        /// Asks whoever shows this entity (the preview) to compute its frame again.
        /// </summary>
        public void RequestPreviewUpdate()
        {
            UpdateRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Containers listen to their children's event, since their lengths follow them.
        /// </summary>
        protected void RaiseTotalTicksChanged()
        {
            RequestPreviewUpdate();
            TotalTicksChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The setter of a setting that changes the picture: a value that differs is stored, update
        /// (what follows from it) runs, a new preview is asked for and changed is raised. The same
        /// value again does nothing.
        /// </summary>
        protected void SetAndRaise<T>(ref T field, T value, EventHandler changed, Action update = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            update?.Invoke();
            RequestPreviewUpdate();
            changed?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Clone
        /// <summary>
        /// A copy with a new id from the manager, placed under parent; containers copy their
        /// children the same way.
        /// </summary>
        public abstract LCObject Clone(BaseLCObjectsManager lcObjectsManager, LCObject parent);

        /// <summary>
        /// Copies the timing shared by every playing entity.
        /// </summary>
        protected void CopyPlayingParams(PlayingEntity target)
        {
            target._riseTime = _riseTime;
            target._fadeTime = _fadeTime;
            target._dimmingLevel = _dimmingLevel;
        }
        #endregion

        #region ISaveLoad
        public virtual void Save(string projectFolderPath)
        {
        }

        /// <summary>
        /// Finds the parent among the loaded objects by the saved parent id.
        /// </summary>
        public virtual void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            if (_parentId <= 0 || _parent != null)
            {
                return;
            }
            foreach (var item in primitives)
            {
                if (item is PlayingEntity candidate && candidate != this && candidate.Id == _parentId)
                {
                    _parent = candidate;
                    break;
                }
            }
        }
        #endregion
    }
}
