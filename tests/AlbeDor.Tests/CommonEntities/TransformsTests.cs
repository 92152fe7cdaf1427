/*
 * Checks that Transforms keeps position, orientation and scale through its string form and through
 * its matrix. Orientation is compared by dot product rather than equality. The matrix test takes
 * the absolute dot, because a rotation read back from a matrix may return with the opposite sign
 * and still be the same rotation.
 */
using System.Numerics;
using AlbeDor.CommonEntities;
using Xunit;

namespace AlbeDor.Tests.CommonEntities;

public class TransformsTests
{
    [Fact]
    public void Transforms_FormattedAndParsed_GiveTheSameValues()
    {
        var orientation = Quaternion.CreateFromYawPitchRoll(0.3f, -0.2f, 1.1f);
        var transforms = new Transforms(new Vector3(1.5f, -2.25f, 300f), orientation, new Vector3(1, 2, 0.5f));

        var parsed = new Transforms(transforms.ToString());

        Assert.Equal(transforms.Position, parsed.Position);
        Assert.Equal(transforms.Scale, parsed.Scale);
        Assert.True(Quaternion.Dot(orientation, parsed.Orientation) > 0.99999f);
    }

    [Fact]
    public void Transforms_ParsesUnderscoreGroupsAndCommaDecimals()
    {
        // Three underscore-separated groups of semicolon-separated numbers: position, orientation
        // as x;y;z;w (0;0;0;1 is the identity), then scale. "1,5" is read as 1.5.
        var parsed = new Transforms("1,5;2;3_0;0;0;1_2;2;2");

        Assert.Equal(new Vector3(1.5f, 2, 3), parsed.Position);
        Assert.Equal(Quaternion.Identity, parsed.Orientation);
        Assert.Equal(new Vector3(2, 2, 2), parsed.Scale);
    }

    [Fact]
    public void Transforms_MatrixRoundTrip_RestoresPositionRotationAndScale()
    {
        var transforms = new Transforms(new Vector3(4, 5, 6), Quaternion.CreateFromAxisAngle(Vector3.UnitY, 0.7f), new Vector3(2, 3, 4));

        var back = new Transforms(transforms.GetMatrix());

        Assert.True(Vector3.Distance(transforms.Position, back.Position) < 1e-4f);
        Assert.True(Vector3.Distance(transforms.Scale, back.Scale) < 1e-4f);
        Assert.True(Math.Abs(Quaternion.Dot(transforms.Orientation, back.Orientation)) > 0.9999f);
    }
}
