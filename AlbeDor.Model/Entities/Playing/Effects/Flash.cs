/*
 * Fills the whole frame with one colour per tick. The flash colour, either CompColor or a random
 * one, is blended from BackgroundColor by the rise-or-fade level that the base cyclic class gives
 * for the tick, then scaled by level. The random colour is kept in _randomColor together with the
 * period it was drawn for. Every tick of one period reuses it, and only a change of period draws a
 * new one.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using System;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// Flashes CompColor over BackgroundColor once per period: the colour rises from the background
    /// over CyclicRiseTime and falls back over CyclicFadeTime. With IsRandomColor each flash takes
    /// a new random colour.
    /// </summary>
    public class Flash : BaseCyclicEffect
    {
        public event EventHandler BackgroundColorChanged;
        public event EventHandler CompColorChanged;
        public event EventHandler IsRandomColorChanged;

        private CompositeColor _backgroundColor;
        private CompositeColor _compColor;
        private bool _isRandomColor;
        private CompositeColor _randomColor;
        /// <summary>
        /// Starts at -1 so that the first random-colour request draws a colour, since its period is
        /// 0 or more for non-negative ticks.
        /// </summary>
        private long _randomColorPeriod = -1;

        public Flash()
        {
            _compColor = CompositeColor.RedColor;
            _backgroundColor = CompositeColor.BlackColor;
        }

        [SaveLoad]
        public CompositeColor BackgroundColor
        {
            get => _backgroundColor;
            set => SetAndRaise(ref _backgroundColor, value, BackgroundColorChanged);
        }

        [SaveLoad]
        public CompositeColor CompColor
        {
            get => _compColor;
            set => SetAndRaise(ref _compColor, value, CompColorChanged);
        }

        [SaveLoad]
        public bool IsRandomColor
        {
            get => _isRandomColor;
            set => SetAndRaise(ref _isRandomColor, value, IsRandomColorChanged);
        }

        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame)
        {
            frame = CreateFrame(isPreview);
            var flashColor = _isRandomColor ? GetRandomColor(ticks) : _compColor;
            // A rise-or-fade level of 0 leaves the background and 1 gives the full flash colour.
            var color = CompositeColor.Lerp(_backgroundColor, flashColor, GetCycleRiseOrFadeLevel(ticks));
            frame.SetMonoColor(color * level);
            return true;
        }

        /// <summary>
        /// A new colour is drawn when playback enters another period, so one flash keeps one
        /// colour.
        /// </summary>
        private CompositeColor GetRandomColor(long ticks)
        {
            // A Period of 0 or less would divide by zero, so every tick then counts as period 0
            // and one colour is kept. With Period 1000, tick 2500 falls in period 2.
            var period = Period > 0 ? ticks / Period : 0;
            if (period != _randomColorPeriod)
            {
                _randomColorPeriod = period;
                _randomColor = new CompositeColor(LCRandom.RandomNextByte(), LCRandom.RandomNextByte(), LCRandom.RandomNextByte());
            }
            return _randomColor;
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            // The cached random colour and its period are not copied, so a clone draws its own
            // colour on first use.
            return new Flash
            {
                Parent = parent,
                Name = Name,
                TotalTicks = TotalTicks,
                BackgroundColor = _backgroundColor,
                CompColor = _compColor,
                IsRandomColor = _isRandomColor,
                Repeat = Repeat,
                CyclicRiseTime = CyclicRiseTime,
                CyclicFadeTime = CyclicFadeTime,
            };
        }
    }
}
