/*
 * Builds a gizmo with six handles for the cluster-dimension manipulation: one small cube for each
 * box face, placed one component size from the centre along ±X, ±Y and ±Z, and coloured by axis.
 * Each cube is built as 24 corner points turned into 12 coloured triangles, and all handles start
 * transparent. Everything else is inherited from ScaleGizmo.
 */
using System.Numerics;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Common;
using AlbeDor.Mathematics;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.Engine3D.VCL.GizmoController;

public class ClusterDimensionsGizmo : ScaleGizmo
{
    /// <summary>
    /// componentSize is a static field of ScaleGizmo. It must be set before building, because
    /// GizmoCube3D reads it, and the new value is also seen by anything that reads it later.
    /// </summary>
    public ClusterDimensionsGizmo(float componentSize = 0.5f)
    {
        currentHighlightedComponent = GizmoComponentEnum.None;
        currentIntersectedComponent = GizmoComponentEnum.None;
        ScaleGizmo.componentSize = componentSize;
        Type = ManipulationTypes.ClusterDimension;
        BuildClusterTransformGizmo();
    }

    public override VCLAlpha Alpha => VCLAlpha.ClusterDimensionsGizmo;

    private void BuildClusterTransformGizmo()
    {
        BuildGizmoComponent(GizmoComponentEnum.XNear, GizmoCube3D(AxisAlignedBoxPlane.XNear, GizmoSettings.X3DGizmoAxisColor));
        BuildGizmoComponent(GizmoComponentEnum.XFar, GizmoCube3D(AxisAlignedBoxPlane.XFar, GizmoSettings.X3DGizmoAxisColor));

        BuildGizmoComponent(GizmoComponentEnum.YNear, GizmoCube3D(AxisAlignedBoxPlane.YNear, GizmoSettings.Y3DGizmoAxisColor));
        BuildGizmoComponent(GizmoComponentEnum.YFar, GizmoCube3D(AxisAlignedBoxPlane.YFar, GizmoSettings.Y3DGizmoAxisColor));

        BuildGizmoComponent(GizmoComponentEnum.ZNear, GizmoCube3D(AxisAlignedBoxPlane.ZNear, GizmoSettings.Z3DGizmoAxisColor));
        BuildGizmoComponent(GizmoComponentEnum.ZFar, GizmoCube3D(AxisAlignedBoxPlane.ZFar, GizmoSettings.Z3DGizmoAxisColor));

        // Applied after all six parts exist, since SetTransparent only reaches parts already in
        // gizmoComponents.
        SetTransparent(true);
    }
    /// <summary>
    /// Face order is +Z, -Z, +X, -X, +Y, -Y; GizmoCube3D relies on the last two being the Y faces
    /// when it picks a tangent.
    /// </summary>
    private static readonly Vector3[] FaceNormals = new[]
    {
        new Vector3(0,  0,  1),
        new Vector3(0,  0,  -1),
        new Vector3(1,  0,  0),
        new Vector3(-1, 0,  0),
        new Vector3(0,  1,  0),
        new Vector3(0,  -1, 0),
    };

    private static List<float> GizmoCube3D(AxisAlignedBoxPlane planeToAttach, Vector4 color)
    {
        List<float> vertexBuffer = new List<float>();

        Vector3[] vertices = new Vector3[24];

        float cubeSize = componentSize;
        float halfCubeSize = cubeSize / 2;

        int currentVertex = 0;
        for (int i = 0; i < 6; i++)
        {
            Vector3 normal = FaceNormals[i];
            // The tangent must not be parallel to the normal, so the Y faces use UnitZ and the
            // rest use UnitY.
            Vector3 t1 = i >= 4 ? Vector3.UnitZ : Vector3.UnitY;
            Vector3 t2 = Vector3.Cross(normal, t1);
            // Face 0: normal (0,0,1), t2 (-1,0,0), bitangent (0,-1,0); the first corner is
            // (1,1,1)×half, which is (0.25,0.25,0.25) at the default size 0.5.
            Vector3 bitangent = Vector3.Cross(normal, t2);

            vertices[currentVertex++] = (normal - t2 - bitangent) * halfCubeSize;
            vertices[currentVertex++] = (normal - t2 + bitangent) * halfCubeSize;
            vertices[currentVertex++] = (normal + t2 + bitangent) * halfCubeSize;
            vertices[currentVertex++] = (normal + t2 - bitangent) * halfCubeSize;
        }

        Matrix4x4 transform = Matrix4x4.Identity;
        switch (planeToAttach)
        {
            case AxisAlignedBoxPlane.XNear:
                // Each handle sits one full cube size off-centre. At size 0.5, XNear spans X from
                // -0.75 to -0.25, which leaves a gap to the centre.
                transform = Matrix4x4.CreateTranslation(-cubeSize, 0, 0);
                break;
            case AxisAlignedBoxPlane.XFar:
                transform = Matrix4x4.CreateTranslation(cubeSize, 0, 0);
                break;
            case AxisAlignedBoxPlane.YNear:
                transform = Matrix4x4.CreateTranslation(0, -cubeSize, 0);
                break;
            case AxisAlignedBoxPlane.YFar:
                transform = Matrix4x4.CreateTranslation(0, cubeSize, 0);
                break;
            case AxisAlignedBoxPlane.ZNear:
                transform = Matrix4x4.CreateTranslation(0, 0, -cubeSize);
                break;
            case AxisAlignedBoxPlane.ZFar:
                transform = Matrix4x4.CreateTranslation(0, 0, cubeSize);
                break;
        }

        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = Vector3.Transform(vertices[i], transform);
        }

        // Two triangles per face, over corners 0-1-2 and 0-2-3, give 12 triangles per handle.
        for (int i = 0; i < 6; i++)
        {
            int offset = i * 4;
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, vertices[offset], vertices[offset + 1], vertices[offset + 2], color);
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, vertices[offset], vertices[offset + 2], vertices[offset + 3], color);
        }

        return vertexBuffer;
    }
}
