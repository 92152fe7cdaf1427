/*
 * Writes a flight script whose Eye path is a polyline of a single point and loads it into a
 * viewport that looks from (0,10,10) at the origin. Then calls FlyingCamTick(1000) and checks it
 * throws nothing; the finally removes the script even if loading throws.
 */
using System.Numerics;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

public class FlyingCameraTests
{
    [Fact]
    public void AFlightWhoseEyePathHasOnePointPlaysWithoutThrowing()
    {
        var script = Path.GetTempFileName();
        File.WriteAllLines(script, ["Task", "{", "Fly 2", "}", "Fly", "{", "Eye: Polyline 0 10 0", "Target: Point 0 0 0", "}"]);
        var viewport = ViewportCameraTests.CreateViewport(new Vector3(0, 10, 10), Vector3.Zero);
        try
        {
            viewport.FlyingCamLoad(script);

            Assert.Null(Record.Exception(() => viewport.FlyingCamTick(1000)));
        }
        finally
        {
            File.Delete(script);
        }
    }
}
