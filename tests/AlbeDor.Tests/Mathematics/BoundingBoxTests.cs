/*
 * Checks the axis-aligned box on a cube two units on a side. Points and boxes that lie on a face
 * count as inside. A box built from no points contains nothing. The inclusive box of a rotated
 * cube encloses all of the cube's rotated corners.
 */
using System.Numerics;
using AlbeDor.Mathematics;
using Xunit;

namespace AlbeDor.Tests.Mathematics;

public class BoundingBoxTests
{
    /// <summary>
    /// Every test reads this same cube from the origin to (2,2,2), and none of them changes it.
    /// </summary>
    private static readonly BoundingBox Box = new(new Vector3(0, 0, 0), new Vector3(2, 2, 2));

    [Fact]
    public void ContainsPointsInsideAndOnItsFaces()
    {
        Assert.True(Box.Contains(new Vector3(1, 1, 1)));
        Assert.True(Box.Contains(new Vector3(2, 0, 1)));
        // A point 0.01 past the face x = 2 is already outside, so faces are inclusive but there is
        // no tolerance beyond them.
        Assert.False(Box.Contains(new Vector3(2.01f, 1, 1)));
    }

    [Fact]
    public void ContainsABoxTouchingItsFacesButNotOneStickingOut()
    {
        Assert.True(Box.Contains(new BoundingBox(new Vector3(1, 0, 0), new Vector3(2, 2, 2))));
        // This box reaches x = 3, past the cube's face, so one corner sticking out is enough to
        // fail containment.
        Assert.False(Box.Contains(new BoundingBox(new Vector3(1, 1, 1), new Vector3(3, 2, 2))));
    }

    [Fact]
    public void BoxOfNoPointsContainsNothing()
    {
        var empty = new BoundingBox(Array.Empty<Vector3>());

        Assert.False(empty.Contains(Vector3.Zero));
    }

    [Fact]
    public void InclusiveBoxOfARotatedBoxEnclosesEveryCorner()
    {
        var rotation = Matrix4x4.CreateRotationZ(MathF.PI / 4);

        var inclusive = Box.GetInclusiveBox(rotation);

        foreach (var corner in Box.GetVertices())
        {
            // Each corner is rebuilt as a Vector3 from its components and then turned by the same
            // rotation.
            var moved = Vector3.Transform(new Vector3(corner.X, corner.Y, corner.Z), rotation);
            // The box is widened by 1e-5 on each side, so float rounding in the rotated corners
            // cannot push a corner just outside.
            Assert.True(new BoundingBox(inclusive.Minimum - new Vector3(1e-5f), inclusive.Maximum + new Vector3(1e-5f)).Contains(moved));
        }
        // Turning the 2-by-2 square by 45° about Z stands it on a corner, so its Y extent is the
        // diagonal 2√2 ≈ 2.8284, checked to four decimals.
        Assert.Equal(2 * MathF.Sqrt(2), inclusive.GetSize().Y, 4);
    }
}
