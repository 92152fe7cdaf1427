/*
 * Scenario item whose children play one after another: its duration is the sum of the children's
 * durations, computed on first read and then cached, with -1 meaning not yet computed.
 */
using Talneto.ControlX.Entities.Base;
using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Scenarios.Effects;
using System.Linq;

namespace Talneto.ControlX.Entities.Scenarios
{
    public class ScenarioTask : ScenarioItem
    {
        private long _duration = -1;
        public override long Duration
        {
            get
            {
                if (_duration == -1)
                {
                    _duration = Items.Sum(x => x.Duration);
                }

                return _duration;
            }
            set
            {
            }
        }
    }
}
