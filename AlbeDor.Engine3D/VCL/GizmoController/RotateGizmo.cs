/*
 * Builds three rotation rings, one per axis, and turns a drag on a ring into a rotation about that
 * axis. SetParameters captures the starting orientation and mode flags. Recalculate measures the
 * signed angle of the last and current hit points about origin, snaps it to RotateStep when that
 * is set, and composes it with lastOrientation. In follow mode the rings use the local axes and
 * turn with the object; otherwise they use world axes and are drawn at the initial orientation. In
 * symmetrical mode only the delta rotation is reported.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.Resources;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
  public class RotateGizmo : BaseGizmo
  {
    public RotateGizmo()
    {
      Type = ManipulationTypes.Rotate;
      currentIntersectedComponent = GizmoComponentEnum.None;
      currentHighlightedComponent = GizmoComponentEnum.None;

      BuildRotateGizmo();
    }  

    public override VCLAlpha Alpha => VCLAlpha.RotateGizmo;
    
    /// <summary>
    /// Snap step, in the same radians as the measured angle. Zero means no snapping, and every
    /// recalculation then counts as a change.
    /// </summary>
    public float RotateStep
    {
      get; set;
    }

    public override void SetParameters(VisualComponentArgs vcArgs)
    {
      // Arguments that are not GizmoArgs are ignored entirely, including the base call.
      if (vcArgs is not GizmoArgs gizmoArgs)
        return;

      followMode        = gizmoArgs.FollowMode;
      _symmetricalMode   = gizmoArgs.SymmetricalMode;
      initOrientation   = gizmoArgs.Transform.Orientation;
      _deltaQuaternion  = Quaternion.Identity;

      base.SetParameters(vcArgs);

      // These are set after base.SetParameters, so they stand whatever that call does. Outside
      // follow mode the delta is composed onto Identity, so currentOrientation holds only the
      // rotation since setup.
      lastOrientation = followMode ? gizmoArgs.Transform.Orientation : Quaternion.Identity;
      currentOrientation = lastOrientation;
      _previousAngle     = 0f;
    }

    protected override void Recalculate()
    {
      // Outside follow mode, the origin and both hit points are first taken back through the
      // inverse of the initial orientation.
      Quaternion iQuaternion = followMode ? Quaternion.Identity : Quaternion.Inverse(initOrientation);
      Vector3 initOriginPos  = Vector3.Transform(origin, iQuaternion);
      Vector3 lastPoint  = Vector3.Transform(lastIntersectionPosition, iQuaternion);
      Vector3 currPoint  = Vector3.Transform(currentIntersectionPosition, iQuaternion);
      Vector3 vector1    = lastPoint - initOriginPos;
      Vector3 vector2    = currPoint - initOriginPos;

      if (vector1.Equals(vector2))
        return;

      // A zero-length vector is given length 1 so the division is defined; its cross and dot
      // products are zero anyway.
      float vecLen1 = vector1.Length() > 0 ? vector1.Length(): 1f;
      float vecLen2 = vector2.Length() > 0 ? vector2.Length() : 1f;

      // These are the sine and cosine of the unsigned angle, and Atan2 of the pair lies in 0..π.
      // For v1 = (1,0,0) and v2 = (0,1,0) the cross is (0,0,1), so sin is 1 and cos is 0; the 1e-6
      // branch returns π/2, and a plane normal of (0,0,1) gives a dot of 1, keeping +π/2.
      var sinAngle = Vector3.Cross(vector1, vector2).Length() / (vecLen1 * vecLen2);
      var cosAngle = Vector3.Dot(vector1, vector2) / (vecLen1 * vecLen2);
      var angle    = Math.Abs(cosAngle) < 1e-6f ? MathF.PI * 0.5f : MathF.Atan2(sinAngle, cosAngle);

      var dotProduct = Vector3.Dot(intersectionPlane.Normal, Vector3.Cross(vector1, vector2));
      // The sign is taken from which side of the drag plane the cross product points. If the
      // vectors are parallel, the dot product is 0 and the angle becomes 0.
      angle = (dotProduct > 0 ? 1f : dotProduct < 0 ? -1f : 0f) * angle; // Add the angle direction

      bool update = false;
      // With RotateStep at 0 every call marks a change; otherwise only a change in the snapped
      // angle does.
      if (LCMath.IsZero(RotateStep))
        update = true;
      else
      {
        float newAngle = angle;
        // Within half a step of ±π the angle snaps to exactly ±π; elsewhere it is truncated toward
        // zero to whole steps. With a step of π/12 ≈ 0.2618, 0.4 becomes 0.2618, −0.4 becomes
        // −0.2618, and 3.1 becomes π because it is above π − 0.1309.
        if (angle >= Math.PI - RotateStep / 2 && angle <= Math.PI + RotateStep / 2)
          newAngle = MathF.PI;
        else
        if (angle >= -Math.PI - RotateStep / 2 && angle <= -Math.PI + RotateStep / 2)
          newAngle = -MathF.PI;
        else
          newAngle = (float)Math.Truncate(angle / RotateStep) * RotateStep;

        angle = newAngle;
        // _previousAngle keeps the last snapped value, so changed is raised once per step crossed
        // and not for moves inside a step.
        if (!LCMath.IsZero(_previousAngle - angle))
        {
          update          = true;
          _previousAngle  = angle;
        }
      }

      // Only the three ring components produce a rotation; any other value returns before the
      // orientation is touched.
      switch (currentIntersectedComponent)
      {
        case GizmoComponentEnum.X:
          _deltaQuaternion = Quaternion.CreateFromAxisAngle(Vector3.UnitX, angle);
          break;
        case GizmoComponentEnum.Y:
          _deltaQuaternion = Quaternion.CreateFromAxisAngle(Vector3.UnitY, angle);
          break;
        case GizmoComponentEnum.Z:
          _deltaQuaternion = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, angle);
          break;
        default:
          return;
      }

      // In System.Numerics, a * b applies b first. So lastOrientation * delta turns about the
      // object's own axis, while delta * lastOrientation turns about the world axis. Both rebuild
      // from lastOrientation, not from currentOrientation.
      if (followMode)
      {
        currentOrientation = lastOrientation * _deltaQuaternion;

        if (update)
          changed = true;
      }
      else
      {
        currentOrientation = _deltaQuaternion * lastOrientation;

        if (update)
          changed = true;
      }
    }

    /// <summary>
    /// In symmetrical mode the listener gets the last delta rotation instead of the full
    /// orientation; position and scale pass through unchanged.
    /// </summary>
    protected override void EmitGizmoChanged(Vector3 position, Quaternion orientation, Vector3 scale)
    {
      Quaternion qua = orientation;
      if (_symmetricalMode)
        qua = _deltaQuaternion;

      OnGizmoChanged(position, qua, scale, false);
    }

    protected override void UpdateComponents()
    {
      foreach (KeyValuePair<GizmoComponentEnum, GizmoComponent> kvp in gizmoComponents)
      {
        GizmoComponent component = kvp.Value;
        component.UpdateParentScale(ScreenScale);
        component.UpdateParentPosition(currentPosition);
        // Outside follow mode the rings stay drawn at initOrientation throughout a drag.
        Quaternion orientation = followMode ? currentOrientation : initOrientation;
        component.UpdateParentOrientation(orientation);
      }
    }

    /// <summary>
    /// The drag plane is perpendicular to the ring's axis and passes through pointInPlane. Its
    /// normal also sets the sign of the angle in Recalculate.
    /// </summary>
    protected override Plane GetIntersectionPlane(Vector3 pointInPlane, GizmoComponentEnum intersectedComponent, Vector3 eyePos)
    {
      switch (intersectedComponent)
      {
        case GizmoComponentEnum.X:
          return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, followMode ? localXAxis : Vector3.UnitX);
        case GizmoComponentEnum.Y:
          return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, followMode ? localYAxis : Vector3.UnitY);
        case GizmoComponentEnum.Z:
          return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, followMode ? localZAxis : Vector3.UnitZ);

        default:
          throw new Exception(Resources.Resources.Excep_UnknownGizmoComponent);
      }
    }

    //********************************************************************
    // Private and protected members
    protected virtual void BuildRotateGizmo()
    {
      // Each ring is registered under the X, Y or Z key that Recalculate and GetIntersectionPlane
      // switch on.
      List<float> components3D = GizmoRing3D(Direction.X, GizmoSettings.X3DGizmoAxisColorNoAlpha);
      BuildGizmoComponent(GizmoComponentEnum.X, components3D);

      components3D = GizmoRing3D(Direction.Y, GizmoSettings.Y3DGizmoAxisColorNoAlpha);
      BuildGizmoComponent(GizmoComponentEnum.Y, components3D);

      components3D = GizmoRing3D(Direction.Z, GizmoSettings.Z3DGizmoAxisColorNoAlpha);
      BuildGizmoComponent(GizmoComponentEnum.Z, components3D);

      SetTransparent(true);
    }

    /// <summary>
    /// Returns a flat band from radius r1 to r2 about the given axis, made of sectionCount
    /// segments. It is doubled into two faces 2·halfThickness apart, with strips joining the faces.
    /// </summary>
    protected List<float> GizmoRing3D(Direction axisOfRotation, Vector4 color)
    {
      List<float> components = new();

      // ********** Main 2D processing **********

      List<Vector3> points           = new();
      List<Vector3> transformedPoints = new();
      List<Vector3> secondPoints      = new();

      // A radial spoke runs from the inner radius 0.85 to the outer radius 1 on +Y. Rotating it
      // about X sweeps the band in the YZ plane.
      Vector3 iStartPoint   = new Vector3(0.0f, r1, 0.0f);
      Vector3 iEndPoint     = new Vector3(0.0f, 1.0f, 0.0f);
      Matrix4x4 firstMove   = Matrix4x4.CreateTranslation(new Vector3(0.0f, 0.0f, -halfThickness));
      Matrix4x4 secondMove  = Matrix4x4.CreateTranslation(new Vector3(0.0f, 0.0f, halfThickness));
      // The first step is 10°, which equals 2π/sectionCount only while sectionCount is 36; later
      // steps are computed from sectionCount.
      float iRotationAngle  = 10.0f * MathF.PI / 180.0f; // angle between 2 parts of perpendicular to the gizmo's axis cross-section of the ring
      int iPietOpIndex      = 1;

      points.Add(iStartPoint);
      points.Add(iEndPoint);

      do
      {
        Matrix4x4 iTransform = Matrix4x4.CreateRotationX(iRotationAngle);
        Vector3 iTempStart = Vector3.Transform(iStartPoint, iTransform);
        Vector3 iTempEnd   = Vector3.Transform(iEndPoint, iTransform);

        points.Add(iTempStart);
        points.Add(iTempEnd);

        iPietOpIndex++;

        // Reaching index 36 sets the angle to 0 and ends the loop. That keeps spokes at 0°, 10° …
        // 350°: 36 pairs, 72 points, with the inner point at the even index and the outer at the
        // odd.
        iRotationAngle = (iPietOpIndex == (sectionCount)) ? 0f : iPietOpIndex * 2 * MathF.PI / sectionCount;
      } while (iRotationAngle > 0f);


      // ********** Main 3D processing **********
      
      Matrix4x4 axisTransform = GetAxisTransform(axisOfRotation);

      foreach (Vector3 point in points)
      {
        // Each point gets two copies. The axis transform is applied first, then a shift of −0.025
        // or +0.025 along Z, following row-vector order.
        Vector3 iTransformedPoint = Vector3.Transform(point, axisTransform * firstMove);
        Vector3 iSecondPoint      = Vector3.Transform(point, axisTransform * secondMove);

        transformedPoints.Add(iTransformedPoint);
        secondPoints.Add(iSecondPoint);
      }

      iPietOpIndex = 0;
      // For j = 0..34, this steps from spoke j (points 2j and 2j+1) to spoke j+1, adding one quad
      // on each face and a strip joining the faces along the outer points.
      do
      {
        Vector3 rP1 = transformedPoints[iPietOpIndex];
        Vector3 rP2 = transformedPoints[iPietOpIndex + 1];
        Vector3 rP3 = transformedPoints[iPietOpIndex + 2];
        Vector3 rP4 = transformedPoints[iPietOpIndex + 3];

        BuildPrimitives.TriangleForGizmoShader(components, rP1, rP2, rP4, color);
        BuildPrimitives.TriangleForGizmoShader(components, rP1, rP4, rP3, color);

        rP1 = secondPoints[iPietOpIndex];
        rP2 = secondPoints[iPietOpIndex + 1];
        rP3 = secondPoints[iPietOpIndex + 2];
        rP4 = secondPoints[iPietOpIndex + 3];

        BuildPrimitives.TriangleForGizmoShader(components, rP1, rP2, rP4, color);
        BuildPrimitives.TriangleForGizmoShader(components, rP1, rP4, rP3, color);

        rP1 = transformedPoints[iPietOpIndex + 1];
        rP2 = transformedPoints[iPietOpIndex + 3];
        rP3 = secondPoints[iPietOpIndex + 1];
        rP4 = secondPoints[iPietOpIndex + 3];

        BuildPrimitives.TriangleForGizmoShader(components, rP1, rP2, rP4, color);
        BuildPrimitives.TriangleForGizmoShader(components, rP1, rP4, rP3, color);

        iPietOpIndex += 2;
      } while (iPietOpIndex < sectionCount * 2 - 2);

      // This closes the last segment, from spoke 35 (points 70 and 71) back to spoke 0, on both
      // faces, with a strip joining the faces along inner points 70 and 0. That gives 35·6 + 6 =
      // 216 triangles in all.
      Vector3 rotationP1 = transformedPoints[sectionCount * 2 - 2];
      Vector3 rotationP2 = transformedPoints[sectionCount * 2 - 1];
      Vector3 rotationP3 = transformedPoints[0];
      Vector3 rotationP4 = transformedPoints[1];
      BuildPrimitives.TriangleForGizmoShader(components, rotationP1, rotationP2, rotationP4, color);
      BuildPrimitives.TriangleForGizmoShader(components, rotationP1, rotationP4, rotationP3, color);

      rotationP1 = secondPoints[sectionCount * 2 - 2];
      rotationP2 = secondPoints[sectionCount * 2 - 1];
      rotationP3 = secondPoints[0];
      rotationP4 = secondPoints[1];
      BuildPrimitives.TriangleForGizmoShader(components, rotationP1, rotationP2, rotationP4, color);
      BuildPrimitives.TriangleForGizmoShader(components, rotationP1, rotationP4, rotationP3, color);

      rotationP1 = transformedPoints[sectionCount * 2 - 2];
      rotationP2 = transformedPoints[0];
      rotationP3 = secondPoints[sectionCount * 2 - 2];
      rotationP4 = secondPoints[0];
      BuildPrimitives.TriangleForGizmoShader(components, rotationP1, rotationP2, rotationP4, color);
      BuildPrimitives.TriangleForGizmoShader(components, rotationP1, rotationP4, rotationP3, color);
      return components;
    }

    //********************************************************************
    // Constants

    private const float r2 = 1.0f;          // Radius of external ring
    /// <summary>
    /// An inner radius of 0.85 with an outer of 1 gives a band 0.15 wide.
    /// </summary>
    private const float r1 = r2 * 0.85f;    // Radius of internal ring
    private const float halfThickness = 0.025f; // Half of width of ring(thickness)
    /// <summary>
    /// 36 segments of 10° each.
    /// </summary>
    private const int sectionCount = 36;  // Amount of sub rings which gives common impression of ring rotation

    //********************************************************************
    // Private and protected members
    private Quaternion _deltaQuaternion   = Quaternion.Identity;
    /// <summary>
    /// Copied from the args in SetParameters; it decides what EmitGizmoChanged reports.
    /// </summary>
    private bool _symmetricalMode;
    /// <summary>
    /// True until SetParameters overwrites it from the args.
    /// </summary>
    private bool followMode           = true;
    /// <summary>
    /// The last snapped angle in radians, used only when RotateStep is not zero.
    /// </summary>
    private float _previousAngle          = 0f;
    /// <summary>
    /// The orientation given to SetParameters. Recalculate undoes it, and the rings are drawn with
    /// it outside follow mode.
    /// </summary>
    private Quaternion initOrientation    = Quaternion.Identity;
  }
}
