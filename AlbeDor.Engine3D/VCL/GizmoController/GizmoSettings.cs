using System.Numerics;
namespace AlbeDor.Engine3D.VCL.GizmoController;

/// <summary>
/// Shared RGBA colours for gizmo parts. X is red, Y light blue and Z green. The axis colours use
/// alpha 0.5, while the NoAlpha variants and yellow are fully opaque.
/// </summary>
public static class GizmoSettings
{
    private const float GizmoAlpha = 0.5f;

    public static Vector4 X3DGizmoAxisColor { get; } = new(1.0f, 0.0f, 0.0f, GizmoAlpha);
    public static Vector4 Y3DGizmoAxisColor { get; } = new(0.25f, 0.25f, 1.0f, GizmoAlpha);
    public static Vector4 Z3DGizmoAxisColor { get; } = new(0.0f, 1.0f, 0.0f, GizmoAlpha);
    public static Vector4 X3DGizmoAxisColorNoAlpha { get; } = new(1.0f, 0.0f, 0.0f, 1.0f);
    public static Vector4 Y3DGizmoAxisColorNoAlpha { get; } = new(0.25f, 0.25f, 1.0f, 1.0f);
    public static Vector4 Z3DGizmoAxisColorNoAlpha { get; } = new(0.0f, 1.0f, 0.0f, 1.0f);
    public static Vector4 YellowGizmoColor { get; } = new(1.0f, 1.0f, 0.0f, 1.0f);
}
