/*
 * Builds 800×600 perspective viewports through CreateViewport, which other tests here use too, and
 * checks projection against unprojection. ToScreen maps a scene point through the view and
 * projection matrices to pixels, GetPickRay goes back from pixels to a ray, and OnGround meets
 * that ray with y = 0. Further tests cover screen points off the viewport, screen scale by
 * distance and one wheel notch of a 2D top camera.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.CameraManagement.Cameras;
using AlbeDor.Engine3D.CameraManagement.Settings;
using AlbeDor.Engine3D.Entities.Enums;
using AlbeDor.Mathematics;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

/// <summary>
/// The camera maths a viewport rests on: projecting the scene to the screen and unprojecting a
/// screen point back into it (picking, frame selection).
/// </summary>
public class ViewportCameraTests
{
    internal static ViewPort CreateViewport(Vector3 from, Vector3 to)
    {
        var description = new ViewportDescription("Perspective", new Vector2(0, 0), new Vector2(800, 600),
            new Vector2(800, 600), true, true, false, false, CameraFeatures.Full, "Perspective");
        // The viewport is 800×600 at screen position (0,0); the callback given to ViewPort does
        // nothing.
        var viewport = new ViewPort(0, description, new ViewportSettings(), _ => { });
        viewport.SetCameraLook(from, to);
        return viewport;
    }

    private static Vector2 ToScreen(ViewPort viewport, Vector3 point)
    {
        // Clip coordinates; dividing X and Y by W gives normalised device coordinates in -1..1.
        var clip = Vector4.Transform(new Vector4(point, 1), viewport.GetView() * viewport.GetProj());
        var ndc = new Vector2(clip.X / clip.W, clip.Y / clip.W);
        var size = viewport.GetSize();
        // NDC X from -1 to 1 maps to 0..width, and Y is flipped because screen Y grows downward.
        // For example, NDC (0,0) lands at (400,300).
        return new Vector2((ndc.X + 1) / 2 * size.X, (1 - ndc.Y) / 2 * size.Y);
    }

    private static Vector3 OnGround(Ray ray)
    {
        // Where the ray meets the plane y = 0.
        var t = -ray.Position.Y / ray.Direction.Y;
        // The rays here come from cameras above the ground that look down, so Direction.Y is
        // non-zero and t is positive.
        return ray.Position + ray.Direction * t;
    }

    [Fact]
    public void TheCameraTargetProjectsToTheViewportCentre()
    {
        var viewport = CreateViewport(new Vector3(0, 10, 10), Vector3.Zero);

        var screen = ToScreen(viewport, Vector3.Zero);

        Assert.Equal(400, screen.X, 1);
        Assert.Equal(300, screen.Y, 1);
    }

    [Fact]
    public void AScreenPointUnprojectsOntoTheScenePointDrawnThere()
    {
        var viewport = CreateViewport(new Vector3(3, 8, 12), new Vector3(1, 0, -1));
        var scenePoint = new Vector3(2, 0, 1.5f);

        var ray = viewport.GetPickRay(ToScreen(viewport, scenePoint));
        var hit = OnGround(ray);

        // Only X and Z are compared, to two decimals; Y is 0 by the way OnGround builds the point.
        Assert.Equal(scenePoint.X, hit.X, 2);
        Assert.Equal(scenePoint.Z, hit.Z, 2);
    }

    [Fact]
    public void APointLeftOfTheViewportPicksAlongItsLeftEdge()
    {
        var viewport = CreateViewport(new Vector3(0, 10, 10), Vector3.Zero);

        var outside = viewport.GetPickRay(new Vector2(-50, 300));
        var edge = viewport.GetPickRay(new Vector2(0, 300));

        // A point 50 pixels left of the viewport gives the same ray as the left edge, so picking
        // is held to the viewport.
        Assert.Equal(edge.Position, outside.Position);
        Assert.Equal(edge.Direction, outside.Direction);
    }

    [Fact]
    public void ScreenScaleGrowsWithDistanceInPerspective()
    {
        var viewport = CreateViewport(new Vector3(0, 0, 30), Vector3.Zero);

        Assert.Equal(2f, viewport.GetScreenScale(Vector3.Zero), 3);
        // The scale is proportional to the distance from the eye at z = 30: 2 at 30 units away and
        // 1 at 15.
        Assert.Equal(1f, viewport.GetScreenScale(new Vector3(0, 0, 15)), 3);
    }

    [Fact]
    public void APlanViewZoomsInItsDefaultState()
    {
        // The eye stands straight above the target at the origin.
        var camera = new Camera2D(CameraProjectionType.Ortho, CameraViewType.Top, CameraSettings.Default2DTopLook);
        var clipSize = camera.GetClipSize();

        camera.Zooming(120, 1); // one wheel notch in

        // One notch sets the clip size to 0.9 of what it was; a size of 100 would become 90.
        Assert.Equal(clipSize * 0.9f, camera.GetClipSize(), 3);
    }
}
