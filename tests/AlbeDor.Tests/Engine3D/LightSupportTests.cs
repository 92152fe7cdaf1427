/*
 * Checks LightSource.Supported against emission type and light surface. A spotlight with a Line or
 * Tube surface is supported; a spotlight with a Point surface and a DirectView tube are not.
 */
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.Engine3D.Core.LightManagement;
using AlbeDor.Mathematics;
using Xunit;

namespace AlbeDor.Tests.Engine3D;

public class LightSupportTests
{
    [Theory]
    [InlineData(EmissionTypes.Spotlight, LightSurfaces.Line, true)]
    [InlineData(EmissionTypes.Spotlight, LightSurfaces.Tube, true)]
    [InlineData(EmissionTypes.Spotlight, LightSurfaces.Point, false)]
    [InlineData(EmissionTypes.DirectView, LightSurfaces.Tube, false)]
    public void LightManagerTakesSpotlightsWithLineOrTubeSurfaces(EmissionTypes emission, LightSurfaces surface, bool supported)
    {
        var bounds = new BoundingBox(-Vector3.One, Vector3.One);
        // Every other constructor argument is the same in all cases, so only emission and surface
        // decide the result.
        var lamp = new LightSource("lamp", null, 1, 0, 1, new Transforms(), null, Vector3.Zero, 30, 60, 0, 1,
            -Vector3.UnitY, emission, surface, GlassTypes.Clear, bounds, bounds, 10, 1000, false, []);

        Assert.Equal(supported, lamp.Supported());
    }
}
