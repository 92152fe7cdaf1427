/*
 * Turns pointer or key input into a pan amount for one camera axis. It keeps a working plane
 * perpendicular to the view direction at a stored distance from the eye, plus a working target
 * point. While mouse panning is on, the pan amount is the view-space offset between the working
 * target and the point where the pick ray meets the plane. Otherwise it is a scaled input delta.
 */
using AlbeDor.Engine3D.Entities.Enums;
using AlbeDor.Mathematics;
using System;
using Plane = System.Numerics.Plane;
using Vector3 = System.Numerics.Vector3;
namespace AlbeDor.Engine3D.CameraManagement;

public class PanoramingController
{
    private bool _isPanoramingWithMouse;
    private Plane _workingPlane;
    private float _workingPlaneDist;
    private Vector3 _workingTarget;

    public PanoramingController(Look look)
    {
        UpdatePanoramingPlaneDistance(look);
        UpdatePanoramingPlane(look);
    }

    public void StartPanoramingWithMouse()
    {
        _isPanoramingWithMouse = true;
    }

    public void EndPanoramingWithMouse()
    {
        _isPanoramingWithMouse = false;
    }

    /// <summary>
    /// The pick ray's hit on the current plane becomes the working target. If an object was hit,
    /// its point replaces that target, the plane is rebuilt through it, and the distance is
    /// measured again.
    /// </summary>
    public void SetPanoramingPlane(Ray pickRay, CameraHit cameraHit, Vector3 workingTarget, Look currentLook)
    {
        Collision.RayIntersectsPlane(pickRay, _workingPlane, ref _workingTarget);
        if (cameraHit == CameraHit.HittingObject)
        {
            _workingTarget = workingTarget;
            _workingPlane = GetWorkingPlane(_workingTarget, currentLook);
            _workingPlaneDist = GetWorkingPlaneDist(currentLook);
        }
    }

    public void UpdatePanoramingPlaneDistance(Look currentLook)
    {
        _workingPlaneDist = GetWorkingPlaneDist(currentLook);
    }

    public void UpdatePanoramingPlane(Look currentLook)
    {
        // Point on the view axis at the stored distance; an eye at (0,0,10) looking at the origin
        // with distance 10 gives (0,0,0).
        var center = currentLook.From + _workingPlaneDist * Vector3.Normalize(currentLook.To - currentLook.From);
        _workingPlane = GetWorkingPlane(center, currentLook);
    }

    public float GetDelta(Ray pickRay, float mouseDelta, float timeDelta, Vector3 eye, float runLength,
        ref System.Numerics.Matrix4x4 view, Direction direction)
    {
        if (_isPanoramingWithMouse)
            return GetPanoramingDelta(pickRay, _workingTarget, ref view, direction);

        // Input delta times elapsed time times run length, plus a small constant.
        return mouseDelta * timeDelta * runLength + 0.000001f;
    }

    private static Plane GetWorkingPlane(Vector3 point, Look currentLook)
    {
        // The normal points from the target back toward the eye.
        var normal = -Vector3.Normalize(currentLook.To - currentLook.From);
        return Utilities.CreatePlaneFromPointAndNormal(point, normal);
    }

    private float GetWorkingPlaneDist(Look currentLook)
    {
        Vector3 target = default;
        // Casts a ray from the eye along the view direction (the negated normal) and takes the
        // length to its hit on the plane.
        Collision.RayIntersectsPlane(new Ray(currentLook.From, -_workingPlane.Normal), _workingPlane, ref target);
        return (target - currentLook.From).Length();
    }

    private float GetPanoramingDelta(Ray pickRay, Vector3 target, ref System.Numerics.Matrix4x4 view,
        Direction direction)
    {
        Vector3 intersectionPoint = default;
        Collision.RayIntersectsPlane(pickRay, _workingPlane, ref intersectionPoint);

        Vector3 transformedIntersectionPoint = Vector3.Transform(intersectionPoint, view);
        Vector3 transformedTarget = Vector3.Transform(target, view);
        // X takes intersection minus target and Y the reverse, so the two axes use opposite sign
        // conventions; any other direction gives 0.
        float delta = direction == Direction.X
            ? transformedIntersectionPoint.X - transformedTarget.X
            : direction == Direction.Y
                ? transformedTarget.Y - transformedIntersectionPoint.Y
                : 0;
        if (float.IsNaN(delta)) return 0;
        return delta;
    }
}
