/*
 * Holds the result of a gizmo hit or drag: a validity flag, the manipulation type, two vectors of
 * type-dependent data and the component that was hit. Unset vectors default to zero.
 */
using AlbeDor.CommonEntities.Enums;

using System.Numerics;
namespace AlbeDor.Engine3D.VCL.GizmoController;

public struct GizmoPacket
{
    public bool IsValid { get; set; }
    public ManipulationTypes GizmoType { get; set; }
    public Vector3 GizmoData0 { get; set; }
    public Vector3 GizmoData1 { get; set; }
    public GizmoComponentEnum ComponentIntersected { get; set; }

    public GizmoPacket(bool isValid = false, ManipulationTypes gizmoType = ManipulationTypes.None, Vector3? gizmoData0 = null, Vector3? gizmoData1 = null, GizmoComponentEnum componentIntersected = GizmoComponentEnum.None)
    {
        IsValid = isValid;
        GizmoType = gizmoType;
        GizmoData0 = gizmoData0 ?? Vector3.Zero;
        GizmoData1 = gizmoData1 ?? Vector3.Zero;
        ComponentIntersected = componentIntersected;
    }

    /// <summary>
    /// For a struct, new with no arguments gives the zero-initialised value, not the
    /// optional-parameter constructor, so the enum fields hold their zero value.
    /// </summary>
    public static GizmoPacket Default()
    {
        return new GizmoPacket();
    }
}
