/*
 * Undoable command that sets an effect's canvas size and keeps the size read at construction for
 * Undo. Commands aimed at the same effect id can be merged, which keeps the first old size and the
 * latest new size.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    public class ChangeEffectCanvasSize: IAppCommand, IGroupable
    {
        private readonly Effect _effect;
        private readonly IntPoint _oldValue;
        private IntPoint _newValue;

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public ChangeEffectCanvasSize(Effect effect, IntPoint size)
        {
            DisplayName = UI.Strings.Resources.Cmd_ChangeEffect;
            _effect = effect;
            _oldValue = _effect.CanvasSize;
            _newValue = size;
        }

        public void Execute()
        {
            _effect.CanvasSize = _newValue;
        }

        public void Undo()
        {
            _effect.CanvasSize = _oldValue;
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            var c = command as ChangeEffectCanvasSize;
            return c != null && c._effect.Id == _effect.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            var c = command as ChangeEffectCanvasSize;
            if (c != null)
            {
                // Example: with this command going from 10,10 to 20,20 and the other from 20,20 to
                // 30,30, the merged command sets 30,30 and its Undo restores 10,10.
                _newValue = c._newValue;
            }
        }
    }
}
