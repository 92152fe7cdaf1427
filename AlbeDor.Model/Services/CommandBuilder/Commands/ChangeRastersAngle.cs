/*
 * Undoable change of a raster's integer angle that keeps the angle read at construction for undo.
 * Consecutive changes to the raster with the same Id can merge.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

public class ChangeRastersAngle : IAppCommand, IGroupable
{
    private readonly Raster _raster;
    private readonly int _oldAngle;
    private int _newAngle;

    public ChangeRastersAngle(Raster raster, int newAngle)
    {
        DisplayName = Resources.Cmd_RotateRaster;
        _raster = raster;
        _newAngle = newAngle;
        // Read once, here, so merged rotations still undo back to this starting angle.
        _oldAngle = raster.Angle;
    }

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute()
    {
        _raster.Angle = _newAngle;
    }

    public void Undo()
    {
        _raster.Angle = _oldAngle;
    }

    public bool CanGroupWithPrevious(IAppCommand command)
    {
        // Matching is by raster Id, not by reference.
        return command is ChangeRastersAngle c && c._raster.Id == _raster.Id;
    }

    public void GroupWithPrevious(IAppCommand command)
    {
        // The direct cast throws InvalidCastException for any other command type, so
        // CanGroupWithPrevious must be checked first.
        _newAngle = ((ChangeRastersAngle) command)._newAngle;
    }
}
