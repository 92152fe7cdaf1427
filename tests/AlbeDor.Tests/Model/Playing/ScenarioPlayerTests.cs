using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Tools;
using Xunit;

namespace AlbeDor.Tests.Model.Playing;

/// <summary>
/// The player as the program registers it (IScenarioPlayer over the colours map and the settings),
/// playing a scenario whose gradient runs over a raster of two lamps.
/// </summary>
public class ScenarioPlayerTests
{
    private static LampProjection Lamp(int lampId, int x)
    {
        var projection = new LampProjection(lampId, 1, 3);
        projection.AddPoint(new IntPoint(x, 0));
        return projection;
    }

    private static (CompositeColor Lamp7, CompositeColor Lamp8) Shown((string Call, Dictionary<int, CompositeColor[]> Colors) call)
    {
        Assert.Equal("SetColors", call.Call);
        return (Assert.Single(call.Colors[7]), Assert.Single(call.Colors[8]));
    }

    [Fact]
    public void Player_WritesEachTicksFrameIntoTheColoursMap_AndSwitchesTheLampsOffAfterTheEnd()
    {
        var raster = new Raster { Id = 20, DimensionX = 4, DimensionY = 1 };
        raster.Projection = [Lamp(7, 0), Lamp(8, 2)];
        var gradient = new Gradient
        {
            Id = 10,
            FillStyle = FillStyles.ByAngle,
            Angle = 0,
            ColorsPalette = [CompositeColor.RedColor, CompositeColor.BlueColor],
            TotalTicks = 400,
        };
        var (scenario, _) = ScenarioFrameTests.BuildScenario((gradient, 0));
        scenario.Raster = raster;
        var colorsMap = new RecordingColorsMap();
        IScenarioPlayer player = new ScenarioPlayer(colorsMap, new SettingsService());
        player.Initialize(scenario);

        // Initializing shows frame 0, though the position was already 0.
        Assert.Equal((CompositeColor.RedColor, CompositeColor.BlueColor), Shown(colorsMap.TakeCalls()[0]));

        // Moved by hand: half way the palette has moved half a pass, the lamps swap colours.
        player.Rewind(200);
        var calls = colorsMap.TakeCalls();
        Assert.Equal(["SetColors", "Refresh"], calls.Select(x => x.Call));
        Assert.Equal((CompositeColor.BlueColor, CompositeColor.RedColor), Shown(calls[0]));

        // Played on its timer from there (wall-clock time: how many frames fall between depends on
        // the machine's load): the last frame is the one at the end, then the lamps go off.
        player.Start();
        Assert.True(SpinWait.SpinUntil(() => colorsMap.Has("SwitchOff"), TimeSpan.FromSeconds(10)));
        calls = colorsMap.TakeCalls();
        Assert.False(player.IsPlay);
        Assert.Equal(400, player.ElapsedTicks);
        Assert.Equal(["SetColors", "Refresh", "SwitchOff"], calls.TakeLast(3).Select(x => x.Call));
        Assert.Equal((CompositeColor.RedColor, CompositeColor.BlueColor), Shown(calls[^3]));
    }
}
