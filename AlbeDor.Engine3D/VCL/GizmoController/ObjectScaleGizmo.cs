/*
 * Builds and drives a scale handle made of three axis boxes and three plane pieces, which become
 * components at construction, and turns each drag into a new position. When a component is
 * grabbed, GetIntersectionPlane gives the plane the pointer ray is cut against. Recalculate then
 * projects the current and last hit points onto the grabbed axis or plane through origin and adds
 * their difference to lastPosition. The hit points, origin, local axes and the changed flag are
 * fields of BaseGizmo that these overrides read and write.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
  public class ObjectScaleGizmo : BaseGizmo
  {
    public ObjectScaleGizmo()
    {
      Type                       = ManipulationTypes.Scale;
      // With None, Recalculate falls to its default branch and returns, so nothing moves until a
      // component is picked.
      currentIntersectedComponent = GizmoComponentEnum.None;
      currentHighlightedComponent = GizmoComponentEnum.None;
      BuildScaleGizmo();
    }

    private void BuildScaleGizmo()
    {
      // Each axis gets a box built along +X by GizmoRectangle and is registered under its own key,
      // which Recalculate and GetIntersectionPlane switch on.
      List<float> components = GizmoRectangle(Direction.X, GizmoSettings.X3DGizmoAxisColorNoAlpha);
      BuildGizmoComponent(GizmoComponentEnum.X, components);
      components = GizmoRectangle(Direction.Y, GizmoSettings.Y3DGizmoAxisColorNoAlpha);
      BuildGizmoComponent(GizmoComponentEnum.Y, components);
      components = GizmoRectangle(Direction.Z, GizmoSettings.Z3DGizmoAxisColorNoAlpha);
      BuildGizmoComponent(GizmoComponentEnum.Z, components);

      // The plane pieces reuse TranslateGizmo's plane geometry. Recalculate drags XY, XZ and YZ in
      // the planes whose normals are local Z, Y and X.
      components = TranslateGizmo.GizmoPlane3D(CoordinatePlane.Xy, GizmoSettings.X3DGizmoAxisColor);
      BuildGizmoComponent(GizmoComponentEnum.XY, components);
      components = TranslateGizmo.GizmoPlane3D(CoordinatePlane.Xz, GizmoSettings.X3DGizmoAxisColor);
      BuildGizmoComponent(GizmoComponentEnum.XZ, components);
      components = TranslateGizmo.GizmoPlane3D(CoordinatePlane.Yz, GizmoSettings.X3DGizmoAxisColor);
      BuildGizmoComponent(GizmoComponentEnum.YZ, components);

      SetTransparent(true);
    }

    /// <summary>
    /// Returns the list from TranslateGizmo.GizmoBase with a solid box appended. Only the local
    /// copy of color has its alpha changed, because Vector4 is a value type, so the caller's vector
    /// is untouched.
    /// </summary>
    public static List<float> GizmoRectangle(Direction direction, Vector4 color)
    {
      List<float> components = TranslateGizmo.GizmoBase(direction, color);

      // The box starts 5/3 (about 1.667) units out along +X and is 2/9 (about 0.222) deep. oWidth
      // is half its side, so it spans ±0.111 in Y and Z and ends at x ≈ 1.889.
      float oLength = 1.0f + 2.0f / 3.0f;
      float oWidth  = 1.0f / 9.0f;

      // Points 0 to 3 form the face at x = oLength and points 4 to 7 the face 2·oWidth further
      // out. Both faces list their corners in the same order, so points i and i + 4 share an edge.
      List<Vector3> points = new List<Vector3>
                                  {
                                    new Vector3( oLength,  oWidth,  oWidth), // 0
                                    new Vector3( oLength, -oWidth,  oWidth), // 1
                                    new Vector3( oLength, -oWidth, -oWidth), // 2
                                    new Vector3( oLength,  oWidth, -oWidth), // 3
                                    new Vector3( oLength + oWidth * 2f,  oWidth,  oWidth), // 4
                                    new Vector3( oLength + oWidth * 2f, -oWidth,  oWidth), // 5
                                    new Vector3( oLength + oWidth * 2f, -oWidth, -oWidth), // 6
                                    new Vector3( oLength + oWidth * 2f,  oWidth, -oWidth), // 7
                                  };

      // Vector4.Transform on a Vector3 uses w = 1, so any translation in the axis matrix is
      // applied. This lets the same +X box serve Y and Z.
      Matrix4x4 tM = GetAxisTransform(direction);
      for (int i = 0; i < points.Count; i++)
      {
        Vector4 v4 = Vector4.Transform(points[i], tM);
        points[i] = new Vector3(v4.X, v4.Y, v4.Z);
      }

      color.W = 1f; // make alpha to be always 1

      // Twelve triangles, two for each of the six box faces: the near face, four sides and the far
      // face.
      BuildPrimitives.TriangleForGizmoShader(components, points[0], points[1], points[2], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[0], points[2], points[3], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[0], points[1], points[5], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[0], points[4], points[5], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[1], points[5], points[6], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[1], points[2], points[6], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[2], points[3], points[6], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[3], points[6], points[7], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[0], points[3], points[7], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[0], points[4], points[7], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[4], points[5], points[6], color);
      BuildPrimitives.TriangleForGizmoShader(components, points[4], points[6], points[7], color);

      return components;
    }

    public override VCLAlpha Alpha => VCLAlpha.ScaleGizmo;

    /// <summary>
    /// Both hit points are projected onto the grabbed axis line or plane through origin, and the
    /// offset between the projections is added to lastPosition.
    /// </summary>
    protected override void Recalculate()
    {
      Vector3 currentProjection, lastProjection;
      switch (currentIntersectedComponent)
      {
        case GizmoComponentEnum.X:
          currentProjection = Utilities.Project(currentIntersectionPosition, origin, localXAxis);
          lastProjection    = Utilities.Project(lastIntersectionPosition, origin, localXAxis);
          break;
        case GizmoComponentEnum.Y:
          currentProjection = Utilities.Project(currentIntersectionPosition, origin, localYAxis);
          lastProjection    = Utilities.Project(lastIntersectionPosition, origin, localYAxis);
          break;
        case GizmoComponentEnum.Z:
          currentProjection = Utilities.Project(currentIntersectionPosition, origin, localZAxis);
          lastProjection    = Utilities.Project(lastIntersectionPosition, origin, localZAxis);
          break;
        case GizmoComponentEnum.XY:
          {
            // XY moves within the plane normal to local Z; YZ and XZ below use local X and local
            // Y.
            Plane plane       = Utilities.CreatePlaneFromPointAndNormal(origin, localZAxis);
            currentProjection = Utilities.Project(currentIntersectionPosition, plane);
            lastProjection    = Utilities.Project(lastIntersectionPosition, plane);
            break;
          }
        case GizmoComponentEnum.YZ:
          {
            Plane plane       = Utilities.CreatePlaneFromPointAndNormal(origin, localXAxis);
            currentProjection = Utilities.Project(currentIntersectionPosition, plane);
            lastProjection    = Utilities.Project(lastIntersectionPosition, plane);
            break;
          }
        case GizmoComponentEnum.XZ:
          {
            Plane plane       = Utilities.CreatePlaneFromPointAndNormal(origin, localYAxis);
            currentProjection = Utilities.Project(currentIntersectionPosition, plane);
            lastProjection    = Utilities.Project(lastIntersectionPosition, plane);
            break;
          }
        // Any other component, None included, leaves currentPosition and changed as they were.
        default:
          return;
      }

      Vector3 delta   = currentProjection - lastProjection;
      currentPosition = lastPosition + delta;
      changed = true;
    }

    /// <summary>
    /// For an axis handle the plane is one of the two planes that contain lines parallel to that
    /// axis. Each plane component uses its own fixed plane through pointInPlane.
    /// </summary>
    protected override Plane GetIntersectionPlane(Vector3 pointInPlane, GizmoComponentEnum intersectedComponent, Vector3 eyePos)
    {
      // viewDir is a unit vector, so its dot product with a unit axis is the cosine of the angle
      // between them.
      Vector3 viewDir = Vector3.Normalize(pointInPlane - eyePos);

      switch (intersectedComponent)
      {
        case GizmoComponentEnum.X:
          {
            var candidate1 = localZAxis;
            var candidate2 = localYAxis;
            // If the view is more than 60° off the first candidate normal (|cos| < 0.5), that
            // plane is seen too edge-on and the second one is used. Looking straight down local Z
            // gives |dot| = 1, so the Z-normal plane is kept; looking along local Y gives a dot of
            // 0 with Z, so the Y-normal plane is used.
            if (MathF.Abs(Vector3.Dot(viewDir, candidate1)) < 0.5f)
              return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, candidate2);
            else
              return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, candidate1);
          }
        case GizmoComponentEnum.Y:
          {
            var candidate1 = localZAxis;
            var candidate2 = localXAxis;
            if (MathF.Abs(Vector3.Dot(viewDir, candidate1)) < 0.5f)
              return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, candidate2);
            else
              return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, candidate1);
          }
        case GizmoComponentEnum.Z:
          {
            var candidate1 = localYAxis;
            var candidate2 = localXAxis;
            if (MathF.Abs(Vector3.Dot(viewDir, candidate1)) < 0.5f)
              return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, candidate2);
            else
              return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, candidate1);
          }

        case GizmoComponentEnum.XY:
          return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localZAxis);
        case GizmoComponentEnum.YZ:
          return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localXAxis);
        case GizmoComponentEnum.XZ:
          return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localYAxis);

        default:
          // Any component not listed, None included, throws instead of returning a plane.
          throw new Exception("Unknown gizmo component provided!");
      }
    }
  }
}
