using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// A flame rising from the bottom row of the canvas up to Height percent of it. Each column
    /// flickers to a height that changes Speed * 4 times a second and blends smoothly in between;
    /// Stability 1 lets a column drop to nothing, Stability 10 only by a tenth. With Floating the
    /// tongues drift sideways. ColorStack runs from the flame's base (first) to its tip (last);
    /// above the flame the canvas is black.
    /// </summary>
    public class Flame : Effect
    {
        private const float FLICKER_MS = 250f;

        public event EventHandler HeightChanged;
        public event EventHandler SpeedChanged;
        public event EventHandler StabilityChanged;
        public event EventHandler FloatingChanged;
        public event EventHandler ColorStackChanged;

        private int _height = 100;
        private int _speed = 1;
        private int _stability = 1;
        private bool _floating;
        private CompositeColorList _colorStack;

        public Flame()
        {
            _colorStack = new CompositeColorList(new List<CompositeColor>
            {
                CompositeColor.RedColor,
                new CompositeColor(255, 128, 0),
                new CompositeColor(255, 255, 0),
            });
        }

        [SaveLoad]
        public int Height
        {
            get => _height;
            set => SetAndRaise(ref _height, value, HeightChanged);
        }

        [SaveLoad]
        public int Speed
        {
            get => _speed;
            set => SetAndRaise(ref _speed, value, SpeedChanged);
        }

        [SaveLoad]
        public int Stability
        {
            get => _stability;
            set => SetAndRaise(ref _stability, value, StabilityChanged);
        }

        [SaveLoad]
        public bool Floating
        {
            get => _floating;
            set => SetAndRaise(ref _floating, value, FloatingChanged);
        }

        [SaveLoad]
        public CompositeColorList ColorStack
        {
            get => _colorStack;
            set
            {
                if (_colorStack == value) return;
                _colorStack = value;
                RequestPreviewUpdate();
                ColorStackChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame)
        {
            frame = CreateFrame(isPreview);
            var palette = _colorStack?.Get.ToList() ?? [];

            var h = frame.Height;
            var maxHeight = _height / 100f * h;
            var step = ticks * _speed / FLICKER_MS;
            var drift = _floating ? step * 0.5f : 0f;

            var colors = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                var flicker = Noise(point.X + drift, step) / Math.Max(_stability, 1);
                var flameHeight = maxHeight * (1f - flicker);
                // Distance of the row's middle from the bottom edge, as a share of the flame.
                var rel = (h - point.Y - 0.5f) / flameHeight;
                var color = rel >= 0f && rel < 1f ? GetColor(palette, rel) : CompositeColor.BlackColor;
                colors[point] = color * level;
            }
            frame.SetColors(colors);
            return true;
        }

        /// <summary>
        /// Value noise from 0 to 1 over columns and flicker steps, smooth in both.
        /// </summary>
        private float Noise(float column, float step)
        {
            var x0 = (int)MathF.Floor(column);
            var s0 = (long)MathF.Floor(step);
            var fx = Smooth(column - x0);
            var fs = Smooth(step - s0);
            var a = Lerp(Value(x0, s0), Value(x0 + 1, s0), fx);
            var b = Lerp(Value(x0, s0 + 1), Value(x0 + 1, s0 + 1), fx);
            return Lerp(a, b, fs);
        }

        private float Value(int column, long step) => (LCRandom.Hash(Id, column, step) & 0xFFFF) / 65536f;

        private static float Smooth(float t) => t * t * (3f - 2f * t);

        private static float Lerp(float a, float b, float t) => a + (b - a) * t;

        private static CompositeColor GetColor(List<CompositeColor> palette, float rel)
        {
            var count = palette.Count;
            if (count == 0)
                return CompositeColor.BlackColor;
            if (count == 1)
                return palette[0];

            var scaled = rel * (count - 1);
            var index = (int)scaled;
            return CompositeColor.Lerp(palette[index], palette[index + 1], scaled - index);
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            return new Flame
            {
                Parent = parent,
                Name = Name,
                TotalTicks = TotalTicks,
                Height = _height,
                Speed = _speed,
                Stability = _stability,
                Floating = _floating,
                ColorStack = _colorStack?.Clone(),
            };
        }
    }
}
