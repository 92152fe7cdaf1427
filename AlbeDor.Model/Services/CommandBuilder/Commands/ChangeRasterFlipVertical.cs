/*
 * Undoable change of a raster's vertical flip flag that keeps the flag read at construction for
 * undo. Consecutive changes to the raster with the same Id can merge.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeRasterFlipVertical : IAppCommand, IGroupable
{
    private readonly Raster _raster;
    private readonly bool _oldIsFlipVertical;
    private bool _newIsFlipVertical;

    public ChangeRasterFlipVertical(Raster raster, bool newIsFlipVertical)
    {
        DisplayName = Resources.Cmd_ChangeVerticalFlipRaster;
        _raster = raster;
        _newIsFlipVertical = newIsFlipVertical;
        // Read once, here, so after grouping Undo still restores the flag from before the first
        // merged change.
        _oldIsFlipVertical = raster.IsFlipVertical;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _raster.IsFlipVertical = _newIsFlipVertical;
    }

    public void Undo()
    {
        _raster.IsFlipVertical = _oldIsFlipVertical;
    }

    public bool CanGroupWithPrevious(IAppCommand command)
    {
        // Matching is by raster Id, not by reference.
        return command is ChangeRasterFlipVertical c && c._raster.Id == _raster.Id;
    }

    public void GroupWithPrevious(IAppCommand command)
    {
        // The direct cast assumes CanGroupWithPrevious returned true; any other command type
        // throws InvalidCastException.
        _newIsFlipVertical = ((ChangeRasterFlipVertical) command)._newIsFlipVertical;
    }
}
