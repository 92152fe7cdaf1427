/*
 * Byte result of a camera hit test; Missing is the zero default.
 */
namespace AlbeDor.Engine3D.Entities.Enums;

#nullable enable

public enum CameraHit : byte
{
        Missing = 0,
        HittingObject,
        HittingGround,
        HittingSceneBounds,
}
