/*
 * Presses the mouse on the rotate gizmo's Z ring and drags it straight down towards the ring's
 * centre. A drag along the ring's radius must report exactly one change, with the identity
 * orientation.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL.GizmoController;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

public class RotateGizmoTests
{
    [Fact]
    public void DraggingARingStraightTowardsItsCentreLeavesTheObjectUnturned()
    {
        var viewport = ViewportCameraTests.CreateViewport(new Vector3(0, 0, 20), Vector3.Zero);
        var gizmo = new RotateGizmo();
        gizmo.SetViewport(viewport);
        gizmo.SetParameters(new GizmoArgs(Vector3.Zero, Quaternion.Identity));
        var turns = new List<Quaternion>();
        gizmo.GizmoChanged += (_, args) => turns.Add(args.Orientation);
        var input = new InputEventsArgs();

        // The Z ring faces the camera; grab its top at the screen's centre line, then pull the
        // mouse straight down towards the centre.
        var top = Vector4.Transform(new Vector4(0, 1.23f, 0, 1), viewport.GetView() * viewport.GetProj());
        // The point (0, 1.23, 0) goes to clip space, and NDC Y is mapped to pixels on the 600-high
        // viewport, flipped because screen Y grows downward. X = 400 is the horizontal centre,
        // where the camera on the Z axis sees the origin.
        var y = MathF.Round((1 - top.Y / top.W) / 2 * 600);
        input.FromMouse(InputEventType.LeftButton, true, new Vector2(400, y), 0, false);
        Assert.True(gizmo.OnInputEvent(input));
        input.FromMouse(InputEventType.MouseMove, false, new Vector2(400, y + 10), 0, false);
        gizmo.OnInputEvent(input);

        // Assert.Single also requires exactly one GizmoChanged event over the press and the move
        // together.
        Assert.Equal(Quaternion.Identity, Assert.Single(turns));
    }
}
