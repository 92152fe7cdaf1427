using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Nondrawable;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Entities.Playing
{
    /// <summary>
    /// A playing entity that is drawn on a raster: its own one, or with UseParentRaster the one of
    /// the nearest container above. A disabled entity gives no frame.
    /// </summary>
    public abstract class PlayingEntityWithRaster : PlayingEntity
    {
        #region Events
        public event EventHandler RasterChanged;
        public event EventHandler UseParentRasterChanged;
        public event EventHandler IsEnabledChanged;
        #endregion

        #region Fields
        private Raster _raster;
        private bool _useParentRaster = true;
        private bool _isEnabled = true;
        /// <summary>
        /// Raster id as saved; Load looks it up among the rasters the manager hands over.
        /// </summary>
        [SaveLoad]
        private int _rasterId;
        #endregion

        #region Properties
        /// <summary>
        /// With UseParentRaster the parent's raster is used; the raster set here is kept for when
        /// the flag is cleared.
        /// </summary>
        public Raster Raster
        {
            get => UseParentRaster && Parent is PlayingEntityWithRaster parent ? parent.Raster : _raster;
            set
            {
                if (_raster == value) return;
                _raster = value;
                _rasterId = value?.Id ?? 0;
                RequestPreviewUpdate();
                RasterChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public bool UseParentRaster
        {
            get => _useParentRaster;
            set
            {
                if (_useParentRaster == value) return;
                _useParentRaster = value;
                RequestPreviewUpdate();
                UseParentRasterChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value) return;
                _isEnabled = value;
                RequestPreviewUpdate();
                IsEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Restores the raster from the rasters the project holds; an id that is not among them
        /// leaves no raster.
        /// </summary>
        public void RestoreRaster(IEnumerable<Raster> rasters)
        {
            if (_rasterId <= 0 || rasters == null) return;
            _raster = rasters.FirstOrDefault(r => r.Id == _rasterId);
        }

        protected void CopyRasterParams(PlayingEntityWithRaster target)
        {
            CopyPlayingParams(target);
            target._raster = _raster;
            target._rasterId = _rasterId;
            target._useParentRaster = _useParentRaster;
            target._isEnabled = _isEnabled;
        }

        /// <summary>
        /// The frame of a time line at tick: a child playing at tick gets the tick counted from its
        /// own start (both ends of a child count). Where two children overlap and a transition
        /// leads from the first to the second, the transition mixes their frames over the overlap;
        /// without one the earlier child is shown.
        /// </summary>
        protected bool TryGetSequenceFrame<T>(IReadOnlyDictionary<long, T> startToEntity, IEnumerable<Transition> transitions,
            long tick, out ScenarioFrame frame, bool calculateDefaultImage, float riseOrFadeLevel) where T : PlayingEntity
        {
            frame = null;
            var current = startToEntity
                .Where(x => tick >= x.Key && tick <= x.Key + x.Value.TotalTicks && IsPlayable(x.Value))
                .Take(2)
                .ToList();
            if (current.Count == 0)
            {
                return false;
            }

            var level = riseOrFadeLevel * GetLevelByRiseAndFade(tick);
            var (firstStart, first) = current[0];
            if (!first.TryGetFrame(tick - firstStart, out var firstFrame, calculateDefaultImage, level))
            {
                firstFrame = null;
            }
            if (current.Count == 1)
            {
                frame = firstFrame;
                return frame != null;
            }

            var (secondStart, second) = current[1];
            if (!second.TryGetFrame(tick - secondStart, out var secondFrame, calculateDefaultImage, level))
            {
                secondFrame = null;
            }
            var transition = transitions.FirstOrDefault(x => x.GetFirstItemId() == first.Id && x.GetSecondItemId() == second.Id);
            if (transition != null)
            {
                // Example: the first runs 0..1000 and the second starts at 800, so the overlap is
                // 200; at tick 900 the transition is half way.
                var overlap = first.TotalTicks - (secondStart - firstStart);
                var rel = overlap > 0 ? (float)(tick - secondStart) / overlap : 1f;
                frame = transition.Merge(firstFrame, secondFrame, rel);
            }
            else
            {
                frame = firstFrame ?? secondFrame;
            }
            return frame != null;
        }

        /// <summary>
        /// True for children that play: anything but a disabled entity with a raster.
        /// </summary>
        protected static bool IsPlayable(PlayingEntity entity)
        {
            return entity is not PlayingEntityWithRaster { IsEnabled: false };
        }
        #endregion
    }
}
