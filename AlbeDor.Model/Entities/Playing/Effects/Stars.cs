using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using System;
using System.Collections.Generic;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// Stars light up on the Background. Every point lives through cycles of LifeTime seconds,
    /// each from its own starting moment; in a cycle it is a star with a chance of Filling percent.
    /// A star takes a colour of ColorStack, or with IsColorMix a blend of two of them, and with
    /// Modulation it swells and fades over its cycle instead of staying on. The choices hang on
    /// the effect, the point and the cycle only, so a tick always gives the same picture.
    /// </summary>
    public class Stars : Effect
    {
        private const int MS_IN_SEC = 1000;

        public event EventHandler BackgroundChanged;
        public event EventHandler ColorStackChanged;
        public event EventHandler FillingChanged;
        public event EventHandler LifeTimeChanged;
        public event EventHandler ModulationChanged;
        public event EventHandler IsColorMixChanged;

        private CompositeColor _background;
        private List<CompositeColor> _colorStack;
        private int _filling = 10;
        private int _lifeTime = 1;
        private bool _modulation;
        private bool _isColorMix;

        public Stars()
        {
            _background = CompositeColor.BlackColor;
            _colorStack = [CompositeColor.WhiteColor];
        }

        [SaveLoad]
        public CompositeColor Background
        {
            get => _background;
            set => SetAndRaise(ref _background, value, BackgroundChanged);
        }

        [SaveLoad]
        public List<CompositeColor> ColorStack
        {
            get => _colorStack;
            set => SetAndRaise(ref _colorStack, value ?? [], ColorStackChanged);
        }

        /// <summary>
        /// Percent of the points that are stars in a cycle.
        /// </summary>
        [SaveLoad]
        public int Filling
        {
            get => _filling;
            set => SetAndRaise(ref _filling, value, FillingChanged);
        }

        /// <summary>
        /// Length of a star's cycle in seconds.
        /// </summary>
        [SaveLoad]
        public int LifeTime
        {
            get => _lifeTime;
            set => SetAndRaise(ref _lifeTime, value, LifeTimeChanged);
        }

        [SaveLoad]
        public bool Modulation
        {
            get => _modulation;
            set => SetAndRaise(ref _modulation, value, ModulationChanged);
        }

        [SaveLoad]
        public bool IsColorMix
        {
            get => _isColorMix;
            set => SetAndRaise(ref _isColorMix, value, IsColorMixChanged);
        }

        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame)
        {
            frame = CreateFrame(isPreview);
            long life = Math.Max(_lifeTime, 1) * MS_IN_SEC;

            var colors = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                var pixel = (point.X << 16) ^ point.Y;
                var t = ticks + LCRandom.Hash(Id, pixel, -1) % life;
                var cycle = t / life;
                var color = _background;
                if (_colorStack.Count > 0 && LCRandom.Hash(Id, pixel, cycle) % 100 < _filling)
                {
                    var envelope = _modulation ? MathF.Sin(MathF.PI * (t % life) / life) : 1f;
                    color = CompositeColor.Lerp(_background, GetStarColor(pixel, cycle), envelope);
                }
                colors[point] = color * level;
            }
            frame.SetColors(colors);
            return true;
        }

        private CompositeColor GetStarColor(int pixel, long cycle)
        {
            var hash = LCRandom.Hash(pixel, Id, cycle);
            var count = (uint)_colorStack.Count;
            var first = _colorStack[(int)(hash % count)];
            if (!_isColorMix)
                return first;

            var second = _colorStack[(int)((hash >> 8) % count)];
            return CompositeColor.Lerp(first, second, (hash >> 24) / 255f);
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            return new Stars
            {
                Parent = parent,
                Name = Name,
                TotalTicks = TotalTicks,
                Background = _background,
                ColorStack = new List<CompositeColor>(_colorStack),
                Filling = _filling,
                LifeTime = _lifeTime,
                Modulation = _modulation,
                IsColorMix = _isColorMix,
            };
        }
    }
}
