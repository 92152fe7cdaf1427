/*
 * Links two track items by Id with the way Track merges their overlapping frames.
 */
using Talneto.ControlX.Entities.Base;

namespace Talneto.ControlX.Entities.Scenarios
{
    public class Transition
    {
        public int From { get; set; }
        public int To { get; set; }
        public TransitionType TransitionType { get; set; }
    }
}
