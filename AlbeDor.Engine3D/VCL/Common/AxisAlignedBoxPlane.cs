/*
 * Byte enum of the six faces of an axis-aligned box, with a near and a far face for each axis,
 * valued 0 to 5.
 */
namespace AlbeDor.Engine3D.VCL.Common;

#nullable enable

public enum AxisAlignedBoxPlane : byte
{
        XNear, XFar,
        YNear, YFar,
        ZNear, ZFar
}
