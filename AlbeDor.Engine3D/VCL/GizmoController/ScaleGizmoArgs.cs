/*
 * Gizmo arguments for scaling, with per-axis X, Y and Z flags; the base receives false for both of
 * its boolean flags. Default() gives zero position and scale, identity orientation, unit minimum
 * sizes, and X disabled.
 */
using System.Numerics;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.VCL.GizmoController;

public class ScaleGizmoArgs : GizmoArgs
{
    public bool XComp { get; }

    public bool YComp { get; }

    public bool ZComp { get; }
    
    public ScaleGizmoArgs()
    {
    }
    
    public ScaleGizmoArgs(Vector3 position, Quaternion orientation, Vector3 scale, Vector3 minSizes, bool xcomp = true,
        bool ycomp = true, bool zcomp = true) : base(position, orientation, scale, false, false, minSizes)
    {
        XComp = xcomp;
        YComp = ycomp;
        ZComp = zcomp;
    }

    public static ScaleGizmoArgs Default()
    {
        return new ScaleGizmoArgs(Vector3.Zero, Quaternion.Identity, Vector3.Zero, Vector3.One, false, true, true);
    }
    
}
