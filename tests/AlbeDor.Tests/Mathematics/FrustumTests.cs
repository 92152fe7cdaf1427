/*
 * Checks Frustum's containment and intersection tests for boxes and triangles against the fixed
 * camera volume in CameraFrustum. It also checks that GetTransformedFrustum and the
 * FromCameraPerspective and FromCameraOrtho factories agree on the same test boxes. Boxes come
 * back as Contains, Intersects or Disjoint. Triangles give two booleans: Contains only when fully
 * inside, Intersects on any overlap.
 */
using System.Numerics;
using AlbeDor.Mathematics;
using Xunit;

namespace AlbeDor.Tests.Mathematics;

/// <summary>
/// The camera's view volume as the engine builds it: view × projection of a camera at (0, 0, 10)
/// looking at the origin, 90° field of view, near 1, far 100. At the origin the volume spans
/// -10..10 in X and Y.
/// </summary>
public class FrustumTests
{
    /// <summary>
    /// System.Numerics uses row vectors, so view times projection applies the look-at first. With a
    /// 45° half-angle, the sides reach ±10 at the origin, 10 units from the eye.
    /// </summary>
    private static readonly Frustum CameraFrustum = new(
        Matrix4x4.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.UnitY) *
        Matrix4x4.CreatePerspectiveFieldOfView(MathF.PI / 2, 1f, 1f, 100f));

    /// <summary>
    /// A 2-unit cube around the origin, well inside the ±10 section there.
    /// </summary>
    private static readonly BoundingBox BoxAtOrigin = new(new Vector3(-1), new Vector3(1));

    [Fact]
    public void ContainsABoxInFrontOfTheCamera()
    {
        Assert.Equal(ContainmentType.Contains, CameraFrustum.Contains(BoxAtOrigin));
    }

    /// <summary>
    /// At z -1..1 the eye is 9 to 11 units away, so the sides reach x ±9..±11. A box from x 5 to 30
    /// crosses the right side and one from 20 to 22 misses it. z 11..12 lies behind the eye at z
    /// 10, and z -95..-92 lies past the far plane at z -90.
    /// </summary>
    [Theory]
    [InlineData(5, -1, -1, 30, 1, 1, ContainmentType.Intersects)] // across the right side
    [InlineData(20, -1, -1, 22, 1, 1, ContainmentType.Disjoint)]  // beside the volume
    [InlineData(-1, -1, 11, 1, 1, 12, ContainmentType.Disjoint)]  // behind the camera
    [InlineData(-1, -1, -95, 1, 1, -92, ContainmentType.Disjoint)] // beyond the far plane
    public void TellsBoxesAcrossOrOutsideAPlane(float x0, float y0, float z0, float x1, float y1, float z1,
        ContainmentType expected)
    {
        var box = new BoundingBox(new Vector3(x0, y0, z0), new Vector3(x1, y1, z1));

        Assert.Equal(expected, CameraFrustum.Contains(box));
    }

    [Fact]
    public void TransformedFrustumMovesWithTheTransform()
    {
        // A translation of 100 in X moves the section at the origin to x 90..110. A box at 99..101
        // then falls inside and the origin box falls outside.
        var moved = CameraFrustum.GetTransformedFrustum(Matrix4x4.CreateTranslation(100, 0, 0));

        var movedBox = new BoundingBox(new Vector3(99, -1, -1), new Vector3(101, 1, 1));
        Assert.Equal(ContainmentType.Contains, moved.Contains(movedBox));
        Assert.Equal(ContainmentType.Disjoint, moved.Contains(BoxAtOrigin));
    }

    [Fact]
    public void CameraBuiltFrustumsHoldWhatIsInFrontOfTheCamera()
    {
        var eye = new Vector3(0, 0, 10);
        var look = -Vector3.UnitZ;
        var beside = new BoundingBox(new Vector3(20, -1, -1), new Vector3(22, 1, 1));

        // Both factories get the same eye, look direction and up as CameraFrustum. The test only
        // checks that the origin box is inside and the box at x 20..22 is outside.
        var perspective = Frustum.FromCameraPerspective(eye, look, Vector3.UnitY, MathF.PI / 2, 1f, 100f, 1f);
        var ortho = Frustum.FromCameraOrtho(eye, look, Vector3.UnitY, 10f, 10f, 1f, 100f);

        Assert.Equal(ContainmentType.Contains, perspective.Contains(BoxAtOrigin));
        Assert.Equal(ContainmentType.Disjoint, perspective.Contains(beside));
        Assert.Equal(ContainmentType.Contains, ortho.Contains(BoxAtOrigin));
        Assert.Equal(ContainmentType.Disjoint, ortho.Contains(beside));
    }

    [Fact]
    public void ACameraBuiltFrustumMovesWithTheTransform()
    {
        var ortho = Frustum.FromCameraOrtho(new Vector3(0, 0, 10), -Vector3.UnitZ, Vector3.UnitY, 10f, 10f, 1f, 100f);

        var moved = ortho.GetTransformedFrustum(Matrix4x4.CreateTranslation(100, 0, 0));

        Assert.Equal(ContainmentType.Contains, moved.Contains(new BoundingBox(new Vector3(99, -1, -1), new Vector3(101, 1, 1))));
    }

    [Fact]
    public void ATriangleInsideIsContainedAndIntersects()
    {
        var triangle = new Triangle(new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0));

        Assert.True(CameraFrustum.Contains(triangle));
        Assert.True(CameraFrustum.Intersects(triangle));
    }

    [Fact]
    public void ATriangleAcrossTheSideIntersectsWithoutBeingContained()
    {
        // The corner at x 30 lies past the right side while the other two corners are inside.
        var triangle = new Triangle(new Vector3(0, 0, 0), new Vector3(30, 0, 0), new Vector3(0, 1, 0));

        Assert.False(CameraFrustum.Contains(triangle));
        Assert.True(CameraFrustum.Intersects(triangle));
    }

    [Fact]
    public void ATriangleWithAllCornersOutsideThatCutsThroughIntersects()
    {
        // Every corner lies outside the volume, so only the face test finds the overlap.
        var triangle = new Triangle(new Vector3(-100, -100, 0), new Vector3(100, -100, 0), new Vector3(0, 200, 0));

        Assert.True(CameraFrustum.Intersects(triangle));
    }

    [Fact]
    public void ATriangleBesideTheVolumeDoesNotIntersect()
    {
        // All corners lie at x 30..40, beyond the ±10 reach at z 0.
        var triangle = new Triangle(new Vector3(30, 0, 0), new Vector3(40, 0, 0), new Vector3(30, 1, 0));

        Assert.False(CameraFrustum.Intersects(triangle));
    }
}
