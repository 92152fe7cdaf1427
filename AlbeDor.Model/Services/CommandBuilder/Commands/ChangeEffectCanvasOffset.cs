/*
 * Undoable command that sets an effect's canvas offset to a given point and restores, on Undo, the
 * offset the effect had when the command was built. Two such commands on the same effect id can be
 * merged into one. The merged command then goes from the first old offset to the latest new
 * offset.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    public class ChangeEffectCanvasOffset: IAppCommand, IGroupable
    {
        private readonly Effect _effect;
        private readonly IntPoint _oldValue;
        private IntPoint _newValue;

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public ChangeEffectCanvasOffset(Effect effect, IntPoint offset)
        {
            DisplayName = UI.Strings.Resources.Cmd_ChangeEffect;
            _effect = effect;
            _oldValue = _effect.CanvasOffset;
            _newValue = offset;
        }

        public void Execute()
        {
            _effect.CanvasOffset = _newValue;
        }

        public void Undo()
        {
            _effect.CanvasOffset = _oldValue;
        }

        /// <summary>
        /// Effects are matched by Id, not by reference, so two distinct effect objects that share
        /// an id also merge.
        /// </summary>
        public bool CanGroupWithPrevious(IAppCommand command)
        {
            var c = command as ChangeEffectCanvasOffset;
            return c != null && c._effect.Id == _effect.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            var c = command as ChangeEffectCanvasOffset;
            if (c != null)
            {
                // The merged command keeps its own old offset and takes the new offset of the
                // other command, so one Undo skips every step in between.
                _newValue = c._newValue;
            }
        }
    }
}
