/*
 * Undoable command that moves a transition's intersection point to a new value. The constructor
 * checks the value first, and each failure is logged through NLog and then thrown. Because the
 * checks run before any field is set, no command is produced for a rejected value. Commands on the
 * same transition id can merge.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using NLog;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    /// <summary>
    /// Class changes intersection point (start position of transition) in <see cref="Transition"/>.
    /// Command becomes not valid when <paramref name="newIntersectionPoint"/> is not greater than zero
    /// or <paramref name="newIntersectionPoint"/> is not modulo 100.
    /// </summary>
    public class ChangeIntersectionPointInTransition : IAppCommand, IGroupable
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly long _oldIntersectionPoint;
        private readonly Transition _transition;
        private long _newIntersectionPoint;

        public ChangeIntersectionPointInTransition(Transition transition, long newIntersectionPoint)
        {
            // Zero and negative values are rejected here, so the remainder test below only ever
            // sees positive numbers.
            if (newIntersectionPoint <= 0)
            {
                var e = new Exception($"History, transition: 'newIntersectionPoint <= 0'");
                _logger.Error(e);
                throw e;
            }

            // For a positive value, a remainder above zero means it is not a whole multiple of
            // 100. For example, 250 leaves 50 and throws, while 300 leaves 0 and passes.
            if (newIntersectionPoint % 100 > 0)
            {
                var e = new Exception($"History, transition: 'NewIntersectionPoint % {100} > 0'");
                _logger.Error(e);
                throw e;
            }

            DisplayName = UI.Strings.Resources.Cmd_ChangeIntersectionPoint;
            _transition = transition;
            _newIntersectionPoint = newIntersectionPoint;
            // The value restored by Undo is read when the command is created.
            _oldIntersectionPoint = transition.IntersectionPoint;
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            _transition.IntersectionPoint = _newIntersectionPoint;
        }

        public void Undo()
        {
            _transition.IntersectionPoint = _oldIntersectionPoint;
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            var c = command as ChangeIntersectionPointInTransition;
            return c != null && _transition.Id == c._transition.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            var c = command as ChangeIntersectionPointInTransition;
            // The other command's new point replaces this one's, and this command's old point
            // stays as it is. Undo of the merged command therefore goes back to the point before
            // the first change.
            _newIntersectionPoint = c._newIntersectionPoint;
        }
    }
}
