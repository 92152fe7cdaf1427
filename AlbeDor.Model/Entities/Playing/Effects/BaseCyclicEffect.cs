using AlbeDor.CommonEntities.Attributes;
using System;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// Effect that repeats Repeat times within its length. Each period ramps up over
    /// CyclicRiseTime and down over its last CyclicFadeTime ticks, as an entity does over its
    /// whole length with RiseTime and FadeTime.
    /// </summary>
    public abstract class BaseCyclicEffect : Effect
    {
        public event EventHandler RepeatChanged;
        public event EventHandler CyclicRiseTimeChanged;
        public event EventHandler CyclicFadeTimeChanged;

        private int _repeat = 1;
        private long _cyclicRiseTime;
        private long _cyclicFadeTime;

        [SaveLoad]
        public int Repeat
        {
            get => _repeat;
            set => SetAndRaise(ref _repeat, value, RepeatChanged);
        }

        [SaveLoad]
        public long CyclicRiseTime
        {
            get => _cyclicRiseTime;
            set => SetAndRaise(ref _cyclicRiseTime, value, CyclicRiseTimeChanged);
        }

        [SaveLoad]
        public long CyclicFadeTime
        {
            get => _cyclicFadeTime;
            set => SetAndRaise(ref _cyclicFadeTime, value, CyclicFadeTimeChanged);
        }

        /// <summary>
        /// Length of one period in ticks; 0 when the length or Repeat gives none.
        /// </summary>
        protected long Period => Repeat > 0 ? TotalTicks / Repeat : 0;

        /// <summary>
        /// Level within the current period. Example: TotalTicks 1000, Repeat 2 and CyclicRiseTime
        /// 100 give 0.5 at tick 550 (50 ticks into the second period).
        /// </summary>
        protected float GetCycleRiseOrFadeLevel(long tick)
        {
            var period = Period;
            if (period <= 0)
                return 1f;

            var inPeriod = tick % period;
            if (CyclicRiseTime > 0 && CyclicRiseTime > inPeriod)
                return (float)inPeriod / CyclicRiseTime;
            if (CyclicFadeTime > 0 && period - CyclicFadeTime < inPeriod)
                return (float)(period - inPeriod) / CyclicFadeTime;

            return 1f;
        }
    }
}
