using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.Engine3D.CameraManagement;

/// <summary>
/// Held keys the game mode reads: holding Shift keeps the fly-through mode on.
/// </summary>
public static class KeyboardHoldStates
{
    public const KeyHold LeftShift = KeyHold.Shift;
}
