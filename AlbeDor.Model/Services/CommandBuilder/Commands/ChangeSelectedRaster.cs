/*
 * Undoable command that switches the raster used by a playing entity and restores the raster the
 * entity had at construction. Its display name is built from the entity's name at that time.
 * Changes for the same entity, matched by Id, can be merged into one command.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeSelectedRaster : IAppCommand, IGroupable {
    readonly Raster _oldRaster;
    readonly PlayingEntityWithRaster _item;
	Raster _newRaster;

	public ChangeSelectedRaster(PlayingEntityWithRaster item, Raster newRaster) {
        DisplayName = string.Format(Resources.Cmd_ChangeSelectedRaster, item.Name);
        _item = item;
		_oldRaster = item.Raster;
		_newRaster = newRaster;
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute( ) {
        _item.Raster = _newRaster;
    }

    public void Undo( ) {
        _item.Raster = _oldRaster;
    }

    public bool CanGroupWithPrevious(IAppCommand command) {
        var objFromOldState = command as ChangeSelectedRaster;
        return objFromOldState is not null && objFromOldState._item.Id == _item.Id;
    }

    /// <summary>
    /// The merged command keeps this instance's old raster and adopts the other command's new one.
    /// </summary>
    public void GroupWithPrevious(IAppCommand command) {
        var objFromOldState = command as ChangeSelectedRaster;
        if(objFromOldState is not null) {
            _newRaster = objFromOldState._newRaster;
        }
    }
}
