/*
 * Undoable change of a raster's horizontal flip flag that keeps the flag read at construction for
 * undo. Consecutive changes to the raster with the same Id can merge.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeRasterFlipHorizontal : IAppCommand, IGroupable
{
    private readonly Raster _raster;
    private readonly bool _oldFlipHorizontal;
    private bool _newFlipHorizontal;

    public ChangeRasterFlipHorizontal(Raster raster, bool newFlipHorizontal)
    {
        DisplayName = Resources.Cmd_ChangeHorizontalFlipRaster;
        _raster = raster;
        _newFlipHorizontal = newFlipHorizontal;
        // Read once, here, so after grouping Undo still restores the flag from before the first
        // merged change.
        _oldFlipHorizontal = raster.IsFlipHorizontal;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _raster.IsFlipHorizontal = _newFlipHorizontal;
    }

    public void Undo()
    {
        _raster.IsFlipHorizontal = _oldFlipHorizontal;
    }

    public bool CanGroupWithPrevious(IAppCommand command)
    {
        // Matching is by raster Id, not by reference.
        return command is ChangeRasterFlipHorizontal c && c._raster.Id == _raster.Id;
    }

    public void GroupWithPrevious(IAppCommand command)
    {
        // The direct cast assumes CanGroupWithPrevious returned true; any other command type
        // throws InvalidCastException.
        _newFlipHorizontal = ((ChangeRasterFlipHorizontal) command)._newFlipHorizontal;
    }
}
