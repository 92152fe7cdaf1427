/*
 * Bundles the parameters used to set up a gizmo: a position, orientation and scale as one
 * Transforms value, a follow flag, a symmetrical flag and per-axis minimum sizes. Every
 * constructor sets all four, with missing minimum sizes defaulting to zero.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.Base;

using System.Numerics;
namespace AlbeDor.Engine3D.VCL.GizmoController;

public class GizmoArgs : VisualComponentArgs
{
    public GizmoArgs()
    {
    }

    public GizmoArgs(Vector3 position, Quaternion orientation, Vector3 scale, bool axisAligned, bool symmetricalMode, Vector3 minSizes)
    {
        Transform = new Transforms(position, orientation, scale);
        // The axisAligned argument is stored as FollowMode.
        FollowMode = axisAligned;
        SymmetricalMode = symmetricalMode;
        MinSizes = minSizes;
    }

    public GizmoArgs(Vector3 position, Quaternion orientation, Vector3 scale, bool axisAligned, bool symmetricalMode = false)
    {
        Transform = new Transforms(position, orientation, scale);
        FollowMode = axisAligned;
        SymmetricalMode = symmetricalMode;
        MinSizes = Vector3.Zero;
    }

    public GizmoArgs(Vector3 position, Quaternion orientation, bool follow = false, bool symmetricalMode = false)
    {
        // This overload always uses unit scale.
        Transform = new Transforms(position, orientation, Vector3.One);
        FollowMode = follow;
        SymmetricalMode = symmetricalMode;
        MinSizes = Vector3.Zero;
    }

    /// <summary>
    /// Zero position, identity orientation, unit scale, both flags false and no minimum sizes.
    /// </summary>
    public static GizmoArgs Default()
    {
        return new GizmoArgs(Vector3.Zero, Quaternion.Identity, Vector3.One, false, false, Vector3.Zero);
    }

    public Transforms Transform { get; }
    public bool FollowMode { get; }
    public bool SymmetricalMode { get; }
    public Vector3 MinSizes { get; }
}
