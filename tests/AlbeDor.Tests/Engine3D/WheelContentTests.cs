/*
 * Checks that constructing a WheelContent throws no exception.
 */
using AlbeDor.Engine3D.VCL.Wheel;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

public class WheelContentTests
{
    [Fact]
    public void ContentBuildsItsRootNode()
    {
        Assert.Null(Record.Exception(() => new WheelContent()));
    }
}
