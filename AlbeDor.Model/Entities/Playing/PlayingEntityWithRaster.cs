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
            set => SetAndRaise(ref _raster, value, RasterChanged, () => _rasterId = value?.Id ?? 0);
        }

        [SaveLoad]
        public bool UseParentRaster
        {
            get => _useParentRaster;
            set => SetAndRaise(ref _useParentRaster, value, UseParentRasterChanged);
        }

        [SaveLoad]
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetAndRaise(ref _isEnabled, value, IsEnabledChanged);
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
        /// True for children that play: anything but a disabled entity with a raster.
        /// </summary>
        protected static bool IsPlayable(PlayingEntity entity)
        {
            return entity is not PlayingEntityWithRaster { IsEnabled: false };
        }

        /// <summary>
        /// The frame of a child that plays from the container's own start, at level; false while
        /// it is disabled, tick lies outside it or it gives no frame.
        /// </summary>
        protected static bool TryGetChildFrame(PlayingEntity child, long tick, out ScenarioFrame frame, bool calculateDefaultImage, float level)
        {
            frame = null;
            return IsPlayable(child) && tick >= 0 && tick <= child.TotalTicks
                && child.TryGetFrame(tick, out frame, calculateDefaultImage, level) && frame != null;
        }
        #endregion
    }
}
