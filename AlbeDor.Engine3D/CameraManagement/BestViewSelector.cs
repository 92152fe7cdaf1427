/*
 * Computes a new camera look that frames a bounding box, with the method chosen by camera type.
 * GetBestLook first enlarges any box whose diagonal is at most 0.1. A crystal-ball 3D camera is
 * then aimed at the box center from a distance set by the diagonal. A 2D camera is slid over the
 * projected center and, for magnification, gets a clip size that fits the box on screen. All math
 * reads the camera's current look, view-projection, viewport and clip size, and nothing is stored
 * between calls.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Mathematics;
using System;
using System.Numerics;

namespace AlbeDor.Engine3D.CameraManagement;

public static class BestViewSelector
{
    /// <summary>
    /// Cube of side 0.1 around the origin; only its diagonal length, about 0.173, is used, as the
    /// target size when growing small boxes.
    /// </summary>
    private static readonly BoundingBox DefaultBoundingBox = new BoundingBox(new Vector3(-0.05f, -0.05f, -0.05f), new Vector3(0.05f, 0.05f, 0.05f));
    /// <summary>
    /// Boxes with a diagonal at or below this are grown by CheckBoundingBox; larger ones pass
    /// through unchanged.
    /// </summary>
    private const float MinBoxDiagonal = 0.1f;
    private const float DistanceFactor = 1f;

    public static bool GetBestLook(in BoundingBox boundingBox, Cameras.BaseCamera camera, PositioningTypes positioningType, out Look newLook)
    {
        // Preset to the current look so a caller that gets false still receives a usable,
        // unchanged look.
        newLook = camera.CurrentLook;
        // diagonalLength is that of the box as passed in, not of the grown box, so a point box
        // yields 0 here.
        var box = CheckBoundingBox(in boundingBox, out var diagonalLength);

        switch (camera.Type)
        {
            case CameraTypes.Camera3DCrystalBall:
                newLook = GetBestLook3D(in box, camera, diagonalLength);
                break;
            case CameraTypes.Camera2D:
                newLook = GetBestLook2D(in box, camera, positioningType);
                break;
            default:
                return false;
        }

        return true;
    }

    private static Look GetBestLook2D(in BoundingBox box, Cameras.BaseCamera camera, PositioningTypes positioningType)
    {
        switch (positioningType)
        {
            case PositioningTypes.Positioning:
                return GetBestLook2DPositioning(in box, camera);
            case PositioningTypes.Magnification:
                return GetBestLook2DMagnification(in box, camera);
            default:
                // Only positioning and magnification are handled; any other value throws here
                // instead of making GetBestLook return false.
                throw new ArgumentOutOfRangeException(nameof(positioningType), positioningType, null);
        }
    }

    private static Look GetBestLook2DPositioning(in BoundingBox box, Cameras.BaseCamera camera)
    {
        var from = camera.CurrentLook.From;
        var to = camera.CurrentLook.To;
        var up = Vector3.Normalize(camera.CurrentLook.Up);

        // The box center projected onto the bird-eye plane for the camera's view type becomes the
        // new From.
        var projectedPoint = Cameras.Camera2D.ProjectOnBirdEyePlane(box.GetCenter(), camera.ViewType);
        var newFrom = projectedPoint;
        // To moves by the same offset as From, so the view direction To minus From is kept; e.g.
        // From (0,10,0), To (0,0,0) and projected point (5,10,0) give To (5,0,0).
        var newTo = to + (projectedPoint - from);

        return new Look(newFrom, newTo, up, camera.CurrentLook.ClipSize);
    }

    private static Look GetBestLook2DMagnification(in BoundingBox box, Cameras.BaseCamera camera)
    {
        // Magnification reuses the positioning result and then replaces only its clip size.
        var result = GetBestLook2DPositioning(in box, camera);

        // calculate new clip size
        result.ClipSize = GetClipSizeFor2DMagnification(in box, camera);

        return result;
    }

    private static float GetFrontLengthFor3DMagnification(in BoundingBox box, Cameras.BaseCamera camera)
    {
        const float safeDistanceFactor = 2;
        var boxDimension = box.GetSize();
        var maxLength = Math.Max(boxDimension.X, Math.Max(boxDimension.Y, boxDimension.Z));

        var viewLength = 2 * (float)Math.Tan(0.5f * LCMath.ToRadians(CameraSettings.Fov));

        return (safeDistanceFactor * maxLength / viewLength) + (0.5f*maxLength);
    }

    private static Vector2 GetBoxScreenDimension(in BoundingBox box, Matrix4x4 viewProj, Vector2 viewportSize)
    {
        // Only the min and max corners are mapped, so the measured size is the span between those
        // two points after the view-projection transform.
        var minPoint = Vector3.Transform(box.Minimum, viewProj);
        var maxPoint = Vector3.Transform(box.Maximum, viewProj);

        // ndc to screen
        minPoint.X = (0.5f + 0.5f * minPoint.X) * viewportSize.X;
        // NDC x in [-1,1] maps to [0,width]; y is flipped, so +1 lands on screen row 0 and -1 on
        // the bottom row.
        minPoint.Y = (0.5f - 0.5f * minPoint.Y) * viewportSize.Y;

        maxPoint.X = (0.5f + 0.5f * maxPoint.X) * viewportSize.X;
        maxPoint.Y = (0.5f - 0.5f * maxPoint.Y) * viewportSize.Y;

        var width = Math.Abs(maxPoint.X - minPoint.X);
        var height = Math.Abs(maxPoint.Y - minPoint.Y);

        return new Vector2(width, height);
    }

    private static float GetScale(Vector2 boxScreenDimension, Vector2 viewportSize)
    {
        // The branches amount to taking the larger of boxWidth/viewportWidth and
        // boxHeight/viewportHeight: viewport 800x600 with box 400x100 gives vh 200, within 600, so
        // 0.5; box 400x350 gives vh 700, over 600, so 350/600 ≈ 0.58. Equal sides take the else
        // branch.
        if (boxScreenDimension.X > boxScreenDimension.Y)
        {
            var vh = (viewportSize.X * boxScreenDimension.Y) /
                     boxScreenDimension.X;
            if (vh > viewportSize.Y)
            {
                return boxScreenDimension.Y / viewportSize.Y;
            }
            else
            {
                return boxScreenDimension.X / viewportSize.X;
            }
        }
        else
        {
            var hw = (viewportSize.Y * boxScreenDimension.X) /
                     boxScreenDimension.Y;
            if (hw > viewportSize.X)
            {
                return boxScreenDimension.X / viewportSize.X;
            }
            else
            {
                return boxScreenDimension.Y / viewportSize.Y;
            }
        }
    }

    private static float GetClipSizeFor2DMagnification(in BoundingBox box, Cameras.BaseCamera camera)
    {
        // Measured with the camera's current view-projection, not with the repositioned look the
        // caller has just built.
        var viewProj = camera.GetViewProj();
        var viewportSize = camera.GetViewportSize();

        var boxScreenDimension = GetBoxScreenDimension(in box, viewProj, viewportSize);
        var scale = GetScale(boxScreenDimension, viewportSize);

        // The current clip size is multiplied by that ratio, so a scale of 0.5 halves it.
        return scale * camera.GetClipSize();
    }

    private static Look GetBestLook3D(in BoundingBox box, Cameras.BaseCamera camera, float diagonalLength)
    {
        var up = camera.CurrentLook.Up;
        var from = camera.CurrentLook.From;
        var newTo = box.GetCenter();
        // Keeps the current viewing direction: the camera stays on the line from the box center
        // through its present From.
        var direction = Vector3.Normalize(from - newTo);

        var newFrom = newTo + direction * (diagonalLength * DistanceFactor);
        // Distance is the original diagonal times DistanceFactor (1), but never under 0.5: a
        // diagonal of 0.3, or a point box (0), puts From 0.501 from the center, and a diagonal of
        // 2 puts it 2 away.
        if((newTo - newFrom).Length() < 0.5f)
        {
            newFrom = newTo + direction * 0.501f;
        }

        return new Look(newFrom, newTo, up, camera.CurrentLook.ClipSize);
    }

    private static float GetDiagonalLength(in BoundingBox box)
    {
        var diagonal = box.Maximum - box.Minimum;
        return diagonal.Length();
    }

    private static BoundingBox CheckBoundingBox(in BoundingBox box, out  float diagonalLength)
    {
        diagonalLength = GetDiagonalLength(in box);
        if (diagonalLength > MinBoxDiagonal)
        {
            return box;
        }

        // Each axis grows by half the gap to the default diagonal on both sides: a point box
        // (diagonal 0) gains about 0.087 per side and becomes a cube of side about 0.173.
        var addictional = (GetDiagonalLength(in DefaultBoundingBox) - diagonalLength) / 2;
        var max = new Vector3(box.Maximum.X + addictional, box.Maximum.Y + addictional, box.Maximum.Z + addictional);
        var min = new Vector3(box.Minimum.X - addictional, box.Minimum.Y - addictional, box.Minimum.Z - addictional);
        return new BoundingBox(min, max);
    }
}
