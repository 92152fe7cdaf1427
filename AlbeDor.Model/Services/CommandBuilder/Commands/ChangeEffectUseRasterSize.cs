/*
 * Undoable command that switches an effect's flag for using the raster size as its canvas. The
 * flag value seen at construction is stored for Undo. Commands on the same effect id merge,
 * keeping the first old value and the latest new one.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    public class ChangeEffectUseRasterSize: IAppCommand, IGroupable
    {
        private readonly Effect _effect;
        private readonly bool _oldValue;
        private bool _newValue;

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public ChangeEffectUseRasterSize(Effect effect, bool useRasterSize)
        {
            DisplayName = UI.Strings.Resources.Cmd_ChangeEffect;

            _effect = effect;
            _oldValue = _effect.UseRasterSizeForCanvas;
            _newValue = useRasterSize;
        }

        public void Execute()
        {
            _effect.UseRasterSizeForCanvas = _newValue;
        }

        public void Undo()
        {
            _effect.UseRasterSizeForCanvas = _oldValue;
        }

        public bool CanGroupWithPrevious(IAppCommand command)
        {
            var c = command as ChangeEffectUseRasterSize;
            return c != null && c._effect.Id == _effect.Id;
        }

        public void GroupWithPrevious(IAppCommand command)
        {
            var c = command as ChangeEffectUseRasterSize;
            if (c != null)
            {
                // Example: true to false followed by false to true merges into true to true, so
                // Execute then writes the value the effect already had.
                _newValue = c._newValue;
            }
        }
    }
}
