/*
 * Top-level scenario: it sits at time 0, lasts as long as its longest child, and scales the
 * inherited rise/fade level by SignalLevel. IsStatic reports the case of exactly one StaticColor
 * child.
 */
using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Scenarios.Effects;
using System.Linq;

namespace Talneto.ControlX.Entities.Scenarios
{
    public class Scenario : ScenarioItem  
    {
        private float _signalLevel;

        public float SignalLevel
        {
            get { return _signalLevel; }
            set
            {
                if (_signalLevel != value)
                {
                    _signalLevel = value;
                    OnPropertyChanged(nameof(SignalLevel));
                }
            }
        }

        /// <summary>
        /// A scenario is the root of the timeline, so StartAt is fixed at 0 and assignments are
        /// ignored.
        /// </summary>
        public override long StartAt
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// -1 means not yet computed. The longest child's duration is cached on first read, so
        /// later changes to Items are not reflected, and an empty Items gives 0.
        /// </summary>
        private long _duration = -1;
        public override long Duration 
        {
            get
            {
                if(_duration == -1)
                {
                    _duration = Items.Select(x => x.Duration).DefaultIfEmpty(0L).Max();
                }
                return _duration;
            }
            set { }
        }

        public bool IsStatic => Items != null && Items.Count == 1 && Items[0] is StaticColor;

        public Scenario()
        {            
            // A level of 1 leaves the rise/fade level unchanged until something lowers it.
            SignalLevel = 1;
        }

        protected override float GetLevelByRiseAndFade(long ticks)
        {
            // For example Dimming 1, Rise 100, tick 50 and SignalLevel 0.5 give 0.5 * 0.5 = 0.25.
            return base.GetLevelByRiseAndFade(ticks) * SignalLevel;
        }
    }
}
