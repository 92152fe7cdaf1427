/*
 * Sets the CyclicFadeTime duration of a BaseCyclicEffect as an undoable command and captures the
 * prior duration in the constructor so Undo can restore it. Commands for the same effect Id merge.
 * The merged command keeps its captured old duration and adopts the other's new duration, so one
 * Undo reverts a whole series of fade-time edits.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class ChangeCycleFadeTime : IAppCommand, IGroupable
    {
        private readonly BaseCyclicEffect _cyclicEffect;
        private readonly long _oldDuration;

        private long _newDuration;

        public ChangeCycleFadeTime(BaseCyclicEffect cyclicEffect, long newDuration)
        {
            DisplayName = Resources.Cmd_ChangeCyclicFadeTimeDuration;
            _cyclicEffect = cyclicEffect;
            _newDuration = newDuration;
            _oldDuration = cyclicEffect.CyclicFadeTime;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }


        public void Execute()
        {
            _cyclicEffect.CyclicFadeTime = _newDuration;
        }

        public void Undo()
        {
            _cyclicEffect.CyclicFadeTime = _oldDuration;
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            return (command as ChangeCycleFadeTime) is { } cmd && cmd._cyclicEffect.Id == _cyclicEffect.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            // A command of another type is ignored here instead of throwing.
            if ((command as ChangeCycleFadeTime) is { } cmd)
            {
                _newDuration = cmd._newDuration;
            }
        }
    }
}
