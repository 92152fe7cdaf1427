/*
 * Fills every frame with one background color, scaled by the playback level. It needs no shader
 * and no project files. Changing the color through its property asks for a preview update and
 * raises BackgroundColorChanged.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using System;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// Static background color (no shader).
    /// </summary>
    public class StaticColor : Effect
    {
        private CompositeColor _backgroundColor;

        public event EventHandler? BackgroundColorChanged;

        /// <summary>
        /// Static color with white as default.
        /// </summary>
        public StaticColor()
        {
            _backgroundColor = CompositeColor.WhiteColor;
        }

        public StaticColor(int id, string name, int parentId, CompositeColor background,
            long totalTicks, long riseTime, long fadeTime, float dimmingLevel, IntPoint canvasSize,
            IntPoint canvasOffset, bool useRasterSize)
        {
            Id = id;
            Name = name;
            _parentId = parentId;
            BackgroundColor = background;
            TotalTicks = totalTicks;
            RiseTime = riseTime;
            FadeTime = fadeTime;
            DimmingLevel = dimmingLevel;
            CanvasSize = canvasSize;
            CanvasOffset = canvasOffset;
            UseRasterSizeForCanvas = useRasterSize;
        }

        [SaveLoad]
        public CompositeColor BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                // Setting an equal color does nothing and raises no event.
                if (_backgroundColor == value) return;
                _backgroundColor = value;
                RequestPreviewUpdate();
                BackgroundColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes nothing and does not call the base Save.
        /// </summary>
        public override void Save(string projectFolderPath)
        {
            //no files required
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            // Only the parent, color, total ticks and name are carried over; the other settings
            // keep the defaults of the parameterless constructor.
            return new StaticColor
            {
                Parent = parent,
                BackgroundColor = _backgroundColor,
                TotalTicks = TotalTicks,
                Name = Name
            };
        }

        /// <summary>
        /// Always yields a frame, sized like the canvas and using the raster's size and mapping
        /// when a raster is present.
        /// </summary>
        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame? frame)
        {
            frame = new ScenarioFrame(CanvasSize,
                CanvasOffset,
                Raster?.Size ?? IntPoint.Zero,
                Raster?.RotatedProjectionMapping,
                isPreview
                );
            // The color is multiplied by level, so fading and dimming scale the whole frame.
            frame.SetMonoColor(_backgroundColor * level);

            return true;
        }
    }
}
