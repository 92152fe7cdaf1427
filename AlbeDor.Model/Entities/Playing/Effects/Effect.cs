using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using System;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// Leaf of the scenario tree: computes the colours of its raster for a tick. The raster is the
    /// one of the track (or the nearest container) it sits in. The picture is drawn on a canvas of
    /// CanvasSize, by default the raster's own size; a larger canvas is seen by the raster through
    /// CanvasOffset.
    /// </summary>
    public abstract class Effect : PlayingEntity
    {
        #region Events
        public event EventHandler CanvasSizeChanged;
        public event EventHandler CanvasOffsetChanged;
        public event EventHandler UseRasterSizeChanged;
        #endregion

        #region Fields
        protected IntPoint _canvasSize = new(100, 100);
        private IntPoint _canvasOffset = IntPoint.Zero;
        private bool _useRasterSizeForCanvas = true;
        #endregion

        #region Properties
        /// <summary>
        /// The raster of the nearest container above that has one.
        /// </summary>
        public Raster Raster
        {
            get
            {
                var parent = Parent;
                while (parent != null)
                {
                    if (parent is PlayingEntityWithRaster withRaster)
                        return withRaster.Raster;
                    parent = parent.Parent;
                }
                return null;
            }
        }

        public virtual IntPoint CanvasSize
        {
            get => _useRasterSizeForCanvas && Raster != null ? Raster.Size : _canvasSize;
            set => SetAndRaise(ref _canvasSize, value, CanvasSizeChanged);
        }

        public virtual IntPoint CanvasOffset
        {
            get => _canvasOffset;
            set => SetAndRaise(ref _canvasOffset, value, CanvasOffsetChanged);
        }

        [SaveLoad]
        public bool UseRasterSizeForCanvas
        {
            get => _useRasterSizeForCanvas;
            set => SetAndRaise(ref _useRasterSizeForCanvas, value, UseRasterSizeChanged);
        }

        /// <summary>
        /// Canvas size and offset as saved: width, height, offset x, offset y.
        /// </summary>
        [SaveLoad]
        private int[] SavedCanvas
        {
            get => [_canvasSize.X, _canvasSize.Y, _canvasOffset.X, _canvasOffset.Y];
            set
            {
                if (value is not { Length: 4 }) return;
                _canvasSize = new IntPoint(value[0], value[1]);
                _canvasOffset = new IntPoint(value[2], value[3]);
            }
        }
        #endregion

        #region Frames
        /// <summary>
        /// The level handed down is scaled by the effect's own rise, fade and dimming.
        /// </summary>
        public override bool TryGetFrame(long tick, out ScenarioFrame frame, bool calculateDefaultImage, float riseOrFadeLevel)
        {
            var level = riseOrFadeLevel * GetLevelByRiseAndFade(tick);
            return TryFillFrame(tick, level, calculateDefaultImage, out frame);
        }

        /// <summary>
        /// Computes the picture at ticks, every colour scaled by level. isPreview asks for the
        /// whole raster rather than the lamp points only.
        /// </summary>
        protected abstract bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame);

        /// <summary>
        /// An empty frame of the canvas over the effect's raster.
        /// </summary>
        protected ScenarioFrame CreateFrame(bool isPreview)
        {
            var raster = Raster;
            return new ScenarioFrame(CanvasSize, CanvasOffset, raster?.Size ?? IntPoint.Zero, raster?.RotatedProjectionMapping, isPreview);
        }

        /// <summary>
        /// Scales canvas bytes in place by level, clamped to 0-255.
        /// </summary>
        protected static void MultiplyArray(byte[] array, float level)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = (byte)Math.Clamp(array[i] * level, 0f, 255f);
            }
        }

        protected void CanvasSizeChangedInvoke() => CanvasSizeChanged?.Invoke(this, EventArgs.Empty);

        protected void CanvasOffsetChangedInvoke() => CanvasOffsetChanged?.Invoke(this, EventArgs.Empty);

        protected void UseRasterSizeChangedInvoke() => UseRasterSizeChanged?.Invoke(this, EventArgs.Empty);
        #endregion

        #region Clone
        /// <summary>
        /// The effect's name, length and own settings, copied under parent.
        /// </summary>
        protected abstract Effect Clone(IPlayingEntity parent);

        public override LCObject Clone(BaseLCObjectsManager lcObjectsManager, LCObject parent)
        {
            var clone = Clone(parent as IPlayingEntity);
            clone.Id = lcObjectsManager.GetNewCurrentId();
            CopyPlayingParams(clone);
            clone._canvasSize = _canvasSize;
            clone._canvasOffset = _canvasOffset;
            clone._useRasterSizeForCanvas = _useRasterSizeForCanvas;
            return clone;
        }
        #endregion
    }
}
