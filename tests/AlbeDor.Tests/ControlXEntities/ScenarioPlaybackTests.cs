using Talneto.ControlX.Entities.CompositeColors;
using Talneto.ControlX.Entities.ImportProjects;
using Talneto.ControlX.Entities.Lamps;
using Talneto.ControlX.Entities.Rasters;
using Talneto.ControlX.Entities.Scenarios;
using Talneto.ControlX.Entities.Scenarios.Effects;
using Xunit;

namespace AlbeDor.Tests.ControlXEntities;

/// <summary>
/// Frames of a scenario tree built as the export builds it: Scenario, ScenarioTask, Unit, Track,
/// then the effect, the raster on the scenario and taken over by the items below it.
/// </summary>
public class ScenarioPlaybackTests
{
    private static Scenario BuildScenario(Effect effect)
    {
        var raster = new Raster { Id = 1, Width = 2, Height = 1 };
        raster.AddLamp(new Lamp { Id = 1, PixelsCount = 2 }, [new CxPoint { X = 0, Y = 0 }, new CxPoint { X = 1, Y = 0 }]);

        var scenario = new Scenario { Id = 1, Raster = raster };
        var task = new ScenarioTask { Id = 2, Parent = scenario, UseParentRaster = true };
        var unit = new Unit { Id = 3, Parent = task, UseParentRaster = true };
        var track = new Track { Id = 4, Parent = unit, UseParentRaster = true, Opacity = 1f };
        effect.Parent = track;
        track.Items.Add(effect);
        unit.Items.Add(track);
        task.Items.Add(unit);
        scenario.Items.Add(task);
        return scenario;
    }

    private static CompositeColor FrameColor(Scenario scenario, long tick)
    {
        Assert.True(scenario.TryGetFrame(tick, out var frame, 1f));
        var colors = frame.ColorsByLamp[1];
        Assert.Equal(colors[0], colors[1]);
        return colors[0];
    }

    [Theory]
    [InlineData(50, 100)]   // half way through the 100-tick rise
    [InlineData(500, 200)]  // full
    [InlineData(900, 100)]  // half way through the 200-tick fade
    public void StaticColor_RisesHoldsAndFades(long tick, byte red)
    {
        var scenario = BuildScenario(new StaticColor
        {
            Id = 10, Duration = 1000, Rise = 100, Fade = 200,
            BackgroundColor = new CompositeColor(200, 100, 40, 0, 20)
        });

        Assert.Equal(new CompositeColor(red, (byte)(red / 2), (byte)(red / 5), 0, (byte)(red / 10)), FrameColor(scenario, tick));
    }

    [Theory]
    [InlineData(1050, 100)] // half way through the track's 100-tick rise
    [InlineData(1500, 200)] // full
    [InlineData(1900, 100)] // half way through the unit's 200-tick fade
    public void SecondUnit_PlaysOnTheTasksTimeline_AndRisesAndFadesFromItsOwnStart(long tick, byte red)
    {
        var scenario = BuildScenario(new StaticColor { Id = 10, Duration = 1000, BackgroundColor = CompositeColor.BlackColor });
        var task = scenario.Items[0];
        // As the export builds it: the second unit starts where the first ends, and its track and
        // clip stand on the task's timeline too.
        var unit = new Unit { Id = 5, Parent = task, UseParentRaster = true, StartAt = 1000, Fade = 200 };
        var track = new Track { Id = 6, Parent = unit, UseParentRaster = true, Opacity = 1f, StartAt = 1000, Rise = 100 };
        track.Items.Add(new StaticColor { Id = 12, Parent = track, StartAt = 1000, Duration = 1000, BackgroundColor = new CompositeColor(200, 0, 0) });
        unit.Items.Add(track);
        task.Items.Add(unit);

        Assert.Equal(new CompositeColor(red, 0, 0), FrameColor(scenario, tick));
    }

    [Theory]
    [InlineData(50, 100)]   // first flash, half way through its 100-tick rise
    [InlineData(300, 200)]  // first flash, full
    [InlineData(450, 50)]   // first flash, a quarter left of its 200-tick fade
    [InlineData(550, 100)]  // second flash, half way through its rise
    public void FlashEffect_RisesAndFadesInEveryPeriod(long tick, byte red)
    {
        var scenario = BuildScenario(new FlashEffect
        {
            Id = 11, Duration = 1000, Repeat = 2, CyclicRiseTime = 100, CyclicFadeTime = 200,
            CompColor = new CompositeColor(200, 100, 40), BackgroundColor = CompositeColor.BlackColor
        });

        Assert.Equal(new CompositeColor(red, (byte)(red / 2), (byte)(red / 5)), FrameColor(scenario, tick));
    }

    [Theory]
    [InlineData(MixingType.Normal, 0.5f, 150, 150, 25)]
    [InlineData(MixingType.Dissolve, 1f, 100, 200, 50)]
    [InlineData(MixingType.Darken, 1f, 100, 100, 0)]
    [InlineData(MixingType.Multiply, 1f, 78, 78, 0)]
    [InlineData(MixingType.Lighten, 1f, 200, 200, 50)]
    [InlineData(MixingType.LastReceived, 0.5f, 100, 200, 50)]
    public void ScenarioFrame_Blend_MixesTheUpperFrameIn(MixingType mixing, float opacity, byte red, byte green, byte blue)
    {
        var lower = new ScenarioFrame(new() { [1] = [new CompositeColor(200, 100, 0)] });
        var onlyUpper = new[] { new CompositeColor(1, 2, 3) };
        var upper = new ScenarioFrame(new() { [1] = [new CompositeColor(100, 200, 50)], [2] = onlyUpper });

        var result = lower.Blend(upper, mixing, opacity);

        Assert.Same(lower, result);
        Assert.Equal(new CompositeColor(red, green, blue), result.ColorsByLamp[1][0]);
        Assert.Same(onlyUpper, result.ColorsByLamp[2]);
    }

    [Fact]
    public void DmxScenario_ReadsTheFrameOfTheTick()
    {
        var file = Path.Combine(Path.GetTempPath(), $"dmx_{Guid.NewGuid():N}.dmxs");
        try
        {
            // A universe without lamps (length 0) stays in the header; then 30 frames of 512 bytes,
            // frame k filled with k.
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(2);
                writer.Write((short)1); writer.Write((short)0);
                writer.Write((short)2); writer.Write((short)512);
                for (var k = 0; k < 30; k++)
                {
                    writer.Write(Enumerable.Repeat((byte)k, 512).ToArray());
                }
            }
            var scenario = new DmxScenario();
            scenario.Initialize(file, 25);

            // 40 ms per frame at 25 fps: tick 1000 is frame 25.
            Assert.True(scenario.TryGetFrame(1000, out var frame, 1f));
            scenario.Stop();

            Assert.All(frame!.UniverseStreamData.Data.ToArray(), b => Assert.Equal(25, b));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void BufferAviEffect_ReadsTheFrameOfTheTick()
    {
        var file = Path.Combine(Path.GetTempPath(), $"avi_{Guid.NewGuid():N}.video");
        try
        {
            VideoFile.Write(file, [(1, 2), (2, 1)], 3);
            var buffer = new BufferAviEffect(file) { Id = 1, Fps = 25 };

            // 40 ms per frame at 25 fps: tick 45 is frame 1, whose bytes are 11, 12, ...
            Assert.True(buffer.TryGetFrameFromFile(45, out var frame));
            buffer.Stop();

            Assert.Equal([new CompositeColor(11, 12, 13), new CompositeColor(14, 15, 16)], frame.ColorsByLamp[1]);
            Assert.Equal([new CompositeColor(17, 18, 19)], frame.ColorsByLamp[2]);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
