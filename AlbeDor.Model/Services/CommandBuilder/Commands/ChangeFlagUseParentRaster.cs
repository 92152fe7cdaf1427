/*
 * Undoable command that sets the flag for using the parent raster on an entity that has a raster.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    public class ChangeFlagUseParentRaster: IAppCommand
    {
        private readonly bool _newFlag;
        private readonly PlayingEntityWithRaster _item;

        public ChangeFlagUseParentRaster(PlayingEntityWithRaster item, bool newFlag)
        {
            DisplayName = UI.Strings.Resources.Cmd_ChangeFlagUseParentRaster;
            _item = item;
            _newFlag = newFlag;
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            _item.UseParentRaster = _newFlag;
        }

        public void Undo()
        {
            // No earlier value is stored, so Undo writes the negation of the flag given. This
            // gives back the earlier state only when the flag given differed from the current one.
            _item.UseParentRaster = !_newFlag;
        }
    }
}
