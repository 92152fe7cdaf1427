/*
 * Sets the CyclicRiseTime duration of a BaseCyclicEffect as an undoable command, with the prior
 * value captured at construction for Undo. It merges with any rise-time command on the same effect
 * Id by adopting that command's new duration while keeping its own old one.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class ChangeCycleRiseTime : IAppCommand, IGroupable
    {
        private readonly BaseCyclicEffect _cyclicEffect;
        private readonly long _oldDuration;

        private long _newDuration;

        public ChangeCycleRiseTime(BaseCyclicEffect cyclicEffect, long newDuration)
        {
            DisplayName = Resources.Cmd_ChangeCyclicRiseTimeDuration;
            _cyclicEffect = cyclicEffect;
            _newDuration = newDuration;
            _oldDuration = cyclicEffect.CyclicRiseTime;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }


        public void Execute()
        {
            _cyclicEffect.CyclicRiseTime = _newDuration;
        }

        public void Undo()
        {
            _cyclicEffect.CyclicRiseTime = _oldDuration;
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            return (command as ChangeCycleRiseTime) is { } cmd && cmd._cyclicEffect.Id == _cyclicEffect.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            // Unlike the fade-time command, this cast has no type check and throws for any other
            // command type, so it depends on CanGroupWithPrevious returning true first.
            var cmd = (ChangeCycleRiseTime)command;
            _newDuration = cmd._newDuration;
        }
    }
}
