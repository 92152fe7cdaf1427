/*
 * Builds a radius handle of four pyramids on the X and Y sides of the origin and inherits its drag
 * handling from ScaleGizmo. The pyramid size comes from the static ScaleGizmo.componentSize, which
 * the constructor writes before building. Each left-button press records whether Ctrl is held,
 * then hands the press on to the base.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.Common;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
  public class RadiusGizmo : ScaleGizmo
  {
    public RadiusGizmo(float componentSize = 0.5f)
    {
      // Both start at XNear rather than None, so a component counts as selected before any pointer
      // pick.
      currentHighlightedComponent = GizmoComponentEnum.XNear;
      currentIntersectedComponent = GizmoComponentEnum.XNear;
      // componentSize is static, so this value is shared by every user of
      // ScaleGizmo.componentSize. It must be set before BuildRadiusGizmo, which reads it through
      // GizmoPyramid3D.
      ScaleGizmo.componentSize    = componentSize;
      Type = ManipulationTypes.ClusterRadius;
      BuildRadiusGizmo();
    }

    public override VCLAlpha Alpha => VCLAlpha.RadiusGizmo;

    private void BuildRadiusGizmo()
    {
      // Four components are built: near and far on X in the X color, and near and far on Y in the
      // Y color. The Z cases of GizmoPyramid3D are not used here.
      List<float> components3D = GizmoPyramid3D(AxisAlignedBoxPlane.XNear, GizmoSettings.X3DGizmoAxisColor);
      BuildGizmoComponent(GizmoComponentEnum.XNear, components3D);
      components3D = GizmoPyramid3D(AxisAlignedBoxPlane.XFar, GizmoSettings.X3DGizmoAxisColor);
      BuildGizmoComponent(GizmoComponentEnum.XFar, components3D);

      components3D = GizmoPyramid3D(AxisAlignedBoxPlane.YNear, GizmoSettings.Y3DGizmoAxisColor);
      BuildGizmoComponent(GizmoComponentEnum.YNear, components3D);
      components3D = GizmoPyramid3D(AxisAlignedBoxPlane.YFar, GizmoSettings.Y3DGizmoAxisColor);
      BuildGizmoComponent(GizmoComponentEnum.YFar, components3D);

      SetTransparent(true);
    }

    /// <summary>
    /// Returns six triangles forming a square-based pyramid on the chosen side of the origin. 108
    /// is only the list's starting capacity.
    /// </summary>
    private static List<float> GizmoPyramid3D(AxisAlignedBoxPlane planeToAttach, Vector4 color)
    {
      List<float> components = new List<float>(108);

      float    size                = ScaleGizmo.componentSize;
      float    halfSize            = size * 0.5f;
      // In local space the base square lies in the XZ plane, turned 45°, with corners at ±halfSize
      // on X and Z, and the apex sits at height size on +Y. With the default size 0.5 the corners
      // are 0.25 out and the apex is 0.5 up.
      Vector3[] localLapPlanePoints = {
                                        new Vector3(halfSize, 0f,       0f),
                                        new Vector3(0f,       0f,       -halfSize),
                                        new Vector3(-halfSize,0f,       0f),
                                        new Vector3(0f,       0f,       halfSize),
                                        new Vector3(0f,       size, 0f)
                                      };

      // A value outside the six cases keeps Identity, so the pyramid stays at the origin pointing
      // +Y.
      Matrix4x4 transform = Matrix4x4.Identity;
      switch (planeToAttach)
      {
        case AxisAlignedBoxPlane.XNear:
          // System.Numerics uses row vectors, so rotate-then-translate is written rotation *
          // translation. Turning +90° about Z sends +Y to −X, and the shift then puts the base at
          // x = −size; with size 0.5 the apex lands at x = −1.
          transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, MathF.PI * 0.5f) *
                      Matrix4x4.CreateTranslation(new Vector3(-size, 0, 0));
          break;
        case AxisAlignedBoxPlane.XFar:
          transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, -MathF.PI * 0.5f) *
                      Matrix4x4.CreateTranslation(new Vector3(size, 0, 0));
          break;
        case AxisAlignedBoxPlane.YNear:
          transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, MathF.PI) *
                      Matrix4x4.CreateTranslation(new Vector3(0, -size, 0));
          break;
        case AxisAlignedBoxPlane.YFar:
          // No rotation is needed here, because the local apex already points +Y.
          transform = Matrix4x4.CreateTranslation(new Vector3(0, size, 0));
          break;
        case AxisAlignedBoxPlane.ZNear:
          transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitX, -MathF.PI * 0.5f) *
                      Matrix4x4.CreateTranslation(new Vector3(0, 0, -size));
          break;
        case AxisAlignedBoxPlane.ZFar:
          transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitX, MathF.PI * 0.5f) *
                      Matrix4x4.CreateTranslation(new Vector3(0, 0, size));
          break;
      }

      for (int i = 0; i < localLapPlanePoints.Length; ++i)
        localLapPlanePoints[i] = Vector3.Transform(localLapPlanePoints[i], transform);

      // The apex is the last point. The loop joins each base corner to the next, and the modulo
      // wraps corner 3 back to 0, giving four side faces.
      Vector3 vertex = localLapPlanePoints[^1];
      for (int i = 0; i < localLapPlanePoints.Length - 1; ++i)
      {
        int     currentIndex     = (i + 1) % (localLapPlanePoints.Length - 1);
        Vector3 currentVertex    = localLapPlanePoints[i];
        Vector3 nextVertex       = localLapPlanePoints[currentIndex];
        BuildPrimitives.TriangleForGizmoShader(components, currentVertex, nextVertex, vertex, color);
      }
      // Two more triangles close the base square.
      BuildPrimitives.TriangleForGizmoShader(components, localLapPlanePoints[2], localLapPlanePoints[1], localLapPlanePoints[0], color);
      BuildPrimitives.TriangleForGizmoShader(components, localLapPlanePoints[3], localLapPlanePoints[2], localLapPlanePoints[0], color);
      return components;
    }

    protected override bool OnLeftBtnDown(InputEventsArgs args)
    {
      // Read from the key state at each press, before the base handler runs, so Ctrl held for one
      // drag does not carry over to the next.
      xySymmetricalMode = args.KeyHold.HasFlag(KeyHold.Ctrl);
      return base.OnLeftBtnDown(args);
    }
  }
}
