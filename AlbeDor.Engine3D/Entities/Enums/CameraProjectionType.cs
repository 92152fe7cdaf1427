/*
 * Byte choice between perspective and orthographic projection.
 */
namespace AlbeDor.Engine3D.Entities.Enums;

#nullable enable

public enum CameraProjectionType : byte
{
        Perspective,
        Ortho
}
