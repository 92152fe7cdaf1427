/*
 * Sets the Repeat value of a BaseCyclicEffect as an undoable command; the constructor captures the
 * current Repeat for Undo.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class ChangeCycleEffectPeriod : IAppCommand, IGroupable
    {
        private readonly BaseCyclicEffect _cyclicEffect;
        private readonly int _oldPeriod;

        private int _newPeriod;

        public ChangeCycleEffectPeriod(BaseCyclicEffect cyclicEffect, int period)
        {
            DisplayName = Resources.Cmd_ChangeCycleEffectPeriod;
            _cyclicEffect = cyclicEffect;
            _newPeriod = period;
            _oldPeriod = cyclicEffect.Repeat;
        }
        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }


        public void Execute()
        {
            _cyclicEffect.Repeat = _newPeriod;
        }

        public void Undo()
        {
            _cyclicEffect.Repeat = _oldPeriod;
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            // Any two period commands on the same effect Id merge, whatever their values.
            return (command as ChangeCycleEffectPeriod) is { } cmd && cmd._cyclicEffect.Id == _cyclicEffect.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            // The type check turns a command of another type into a no-op rather than an
            // exception. The merged command keeps its old Repeat and takes the other's new one.
            if (command is ChangeCycleEffectPeriod cmd)
            {
                _newPeriod = cmd._newPeriod;
            }
        }
    }
}
