/*
 * Byte enum naming the three extents of a size: width, height, depth.
 */
namespace AlbeDor.Engine3D.Core.LightManagement;

#nullable enable

public enum Dimensions : byte
{
        Width,
        Height,
        Depth,
}
