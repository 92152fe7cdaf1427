/*
 * Undoable command that replaces a raster's dimensions, manual-set flag and lamp projection list
 * in one step and restores the earlier values on undo. The constructor builds a display name from
 * the raster's name and a label for the kind of edit, and it snapshots the current dimensions and
 * flag. The earlier projection list is copied from the raster's OldProjection rather than from
 * Projection. Grouping is turned off, so each edit stays its own undo step.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeRaster : IAppCommand, IGroupable
{
    private IReadOnlyList<LampProjection>? _oldProjectionMapping;
    private readonly bool _changeDimensionX;
    private readonly bool _changeDimensionY;
    private readonly bool _changeProjectionMapping;
    private readonly bool _oldManualSet;
    private readonly int _oldDimensionX;
    private readonly int _oldDimensionY;
    private readonly Raster _raster;
    private int _newDimensionX;
    private int _newDimensionY;
    private bool _newManualSet;
    private IReadOnlyList<LampProjection> _newProjectionMapping;

    public ChangeRaster(Raster raster,
                        int newDimX,
                        int newDimY,
                        IReadOnlyList<LampProjection> newProjectionMapping,
                        bool manualSet,
                        RasterChanges rasterChanges)
    {
        string changeLabel = "";
        // Move, Rotate, Flip, Paste and Delete each get a label. Any other RasterChanges value
        // leaves the label empty, so the display name then carries only the raster name.
        switch (rasterChanges)
        {
            case RasterChanges.Move:
                changeLabel = "moving projections";
                break;
            case RasterChanges.Rotate:
                changeLabel = "rotating projections";
                break;
            case RasterChanges.Flip:
                changeLabel = "flipping projections";
                break;
            case RasterChanges.Paste:
                changeLabel = "paste projections";
                break;
            case RasterChanges.Delete:
                changeLabel = "delete projections";
                break;
            default:
                changeLabel = string.Empty;
                break;
        }

        DisplayName = string.Format(Resources.Cmd_ChangeRaster, raster.Name, changeLabel);
        _raster = raster;
        _newDimensionX = newDimX;
        _newDimensionY = newDimY;
        _newManualSet = manualSet;
        _oldDimensionX = raster.DimensionX;
        _oldDimensionY = raster.DimensionY;
        _oldManualSet = raster.ManualSet;
        _newProjectionMapping = newProjectionMapping;
        // ToList makes a new list object, so adding items to OldProjection or removing items from
        // it afterwards does not change what Undo restores.
        _oldProjectionMapping = raster.OldProjection.ToList();
        // True when the requested size differs from the current one. For example, a request of 8
        // against a current 6 gives true.
        _changeDimensionX = _newDimensionX != _oldDimensionX;
        _changeDimensionY = _newDimensionY != _oldDimensionY;
        _changeProjectionMapping = newProjectionMapping.Equals(_oldProjectionMapping);
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _raster.DimensionX = _newDimensionX;
        _raster.DimensionY = _newDimensionY;
        _raster.ManualSet = _newManualSet;
        // The cast requires the caller to pass an actual List<LampProjection>; any other
        // IReadOnlyList implementation throws InvalidCastException.
        _raster.Projection = (List<LampProjection>) _newProjectionMapping;
    }

    public void Undo()
    {
        _raster.DimensionX = _oldDimensionX;
        _raster.DimensionY = _oldDimensionY;
        _raster.ManualSet = _oldManualSet;
        // This cast always succeeds, because the snapshot was built with ToList.
        _raster.Projection = (List<LampProjection>) _oldProjectionMapping;
    }

    public bool CanGroupWithPrevious(IAppCommand command)
    {
        // Always false, so no raster edit merges with the one before it.
        return false;
    }

    public void GroupWithPrevious(IAppCommand command) { }
}
