/*
 * Argument object carrying a position and an orientation that are set once through the
 * constructor.
 */
using System.Numerics;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL;

public class TransformArgs : VisualComponentArgs
{
    public TransformArgs(Vector3 position, Quaternion orientation)
    {
        Position = position;
        Orientation = orientation;
    }

    public Vector3 Position { get; private set; }
    public Quaternion Orientation { get; private set; }
}
