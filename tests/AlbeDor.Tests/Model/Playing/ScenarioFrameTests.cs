/*
 * Builds a scenario with one task, one unit and one track holding effects at given start ticks,
 * then plays frames through the scenario. The tests check the mixing and fading transitions over
 * an overlap, the earlier effect winning an overlap without a transition, and dimming times the
 * scenario's rise. They also cover a disabled task, lengths spreading up the tree, and a unit
 * blending two tracks. Most effects use a one-point canvas, so a frame's colour is the colour at
 * point 0,0.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Enums;
using Xunit;

namespace AlbeDor.Tests.Model.Playing;

/// <summary>
/// Frames of a scenario tree as the editor builds it: Scenario, ScenarioTask, Unit, Track and the
/// effects on the track, played through the scenario.
/// </summary>
public class ScenarioFrameTests
{
    /// <summary>
    /// The only point of the one-point canvases.
    /// </summary>
    private static readonly IntPoint Point = new(0, 0);

    /// <summary>
    /// A one-point canvas, so a frame's colour is the colour at point 0,0.
    /// </summary>
    internal static T OnePoint<T>(T effect, long totalTicks) where T : Effect
    {
        effect.UseRasterSizeForCanvas = false;
        effect.CanvasSize = new IntPoint(1, 1);
        effect.TotalTicks = totalTicks;
        return effect;
    }

    private static StaticColor Color(int id, CompositeColor color, long totalTicks)
    {
        var effect = OnePoint(new StaticColor { Id = id, BackgroundColor = color }, totalTicks);
        return effect;
    }

    /// <summary>
    /// The unit starts at tick 0 in the task, and the track sits in the unit at layer 0 with Normal
    /// mixing. The track is returned so tests can add transitions or reach its unit through Parent.
    /// </summary>
    internal static (Scenario scenario, Track track) BuildScenario(params (Effect effect, long start)[] effects)
    {
        var scenario = new Scenario { Id = 1, Name = "Scenario_1" };
        var task = new ScenarioTask { Id = 2, Name = "_1" };
        var unit = new Unit { Id = 3, Name = "_1" };
        var track = new Track { Id = 4, Name = "_1" };
        scenario.AddRange([task]);
        task.ChangeSequence(new Dictionary<Unit, long> { { unit, 0L } });
        unit.Add(new TrackMixingInfo(track, Mixing.Normal, 0));
        track.ChangeSequence(effects.Select(x => new KeyValuePair<Effect, long>(x.effect, x.start)));
        return (scenario, track);
    }

    private static CompositeColor ColorAt(Scenario scenario, long tick)
    {
        Assert.True(scenario.TryGetFrame(tick, out var frame));
        return frame.Colors[Point];
    }

    private static (Scenario scenario, Track track, Transition transition) RedThenBlue(TransitionType type)
    {
        var red = Color(10, CompositeColor.RedColor, 1000);
        var blue = Color(11, CompositeColor.BlueColor, 1000);
        // Red plays 0–1000 and blue starts at 800, so the two overlap from 800 to 1000.
        var (scenario, track) = BuildScenario((red, 0), (blue, 800));
        var transition = new Transition(red, blue, 800) { Id = 12, TransitionType = type };
        // Only the transition list is given, which adds the red-to-blue transition to the track.
        track.ChangeSequence(null, null, [transition]);
        return (scenario, track, transition);
    }

    [Fact]
    public void TwoOverlappingEffects_AreMixedOverTheOverlap()
    {
        var (scenario, _, transition) = RedThenBlue(TransitionType.Mixing);

        // The scenario ends with blue at 800 + 1000 = 1800, and the transition covers the 200-tick
        // overlap.
        Assert.Equal(1800, scenario.TotalTicks);
        Assert.Equal(200, transition.TotalTicks);
        Assert.Equal(CompositeColor.RedColor, ColorAt(scenario, 500));
        // Tick 900 is the middle of the overlap, so red and blue are each 128.
        Assert.Equal(new CompositeColor(128, 0, 128), ColorAt(scenario, 900));
        Assert.Equal(CompositeColor.BlueColor, ColorAt(scenario, 1500));
    }

    /// <summary>
    /// The fade runs over the 800–1000 overlap. Red falls to black by 900, and blue rises from
    /// black until 1000.
    /// </summary>
    [Theory]
    [InlineData(850, 128, 0)]   // a quarter in: the first effect half way to black
    [InlineData(900, 0, 0)]     // half way: black
    [InlineData(950, 0, 128)]   // three quarters in: the second effect half way up from black
    public void FadingTransition_GoesThroughBlack(long tick, byte red, byte blue)
    {
        var (scenario, _, _) = RedThenBlue(TransitionType.Fading);

        Assert.Equal(new CompositeColor(red, 0, blue), ColorAt(scenario, tick));
    }

    [Fact]
    public void OverlapWithoutTransition_ShowsTheEarlierEffect()
    {
        var (scenario, _) = BuildScenario((Color(10, CompositeColor.RedColor, 1000), 0), (Color(11, CompositeColor.BlueColor, 1000), 800));

        // Without a transition, the overlap at 900 shows red, the effect that started first.
        Assert.Equal(CompositeColor.RedColor, ColorAt(scenario, 900));
    }

    [Fact]
    public void Transition_PlayedAlone_RunsOverTheOverlap()
    {
        var (_, _, transition) = RedThenBlue(TransitionType.Mixing);

        // The transition's own tick 100 corresponds to scenario tick 900, the middle of the
        // overlap.
        Assert.True(transition.TryGetFrame(100, out var frame));
        Assert.Equal(new CompositeColor(128, 0, 128), frame.Colors[Point]);
    }

    [Fact]
    public void Levels_MultiplyDownTheTree()
    {
        var effect = Color(10, new CompositeColor(200, 0, 0), 1000);
        effect.DimmingLevel = 0.5f;
        var (scenario, _) = BuildScenario((effect, 0));
        // At tick 500 of a 1000-tick rise, the level is 0.5. Times the effect's 0.5 dimming, that
        // gives 200 × 0.25 = 50.
        scenario.RiseTime = 1000;

        // Half way through the scenario's rise, times the effect's dimming.
        Assert.Equal(new CompositeColor(50, 0, 0), ColorAt(scenario, 500));
    }

    [Fact]
    public void DisabledTask_GivesNoFrame()
    {
        var (scenario, _) = BuildScenario((Color(10, CompositeColor.RedColor, 1000), 0));
        // The scenario has only this task, so disabling it leaves nothing to play.
        scenario.ScenarioTasks[0].IsEnabled = false;

        Assert.False(scenario.TryGetFrame(500, out _));
    }

    [Fact]
    public void EffectLength_ReachesEveryContainer()
    {
        var effect = Color(10, CompositeColor.RedColor, 1000);
        var (scenario, track) = BuildScenario((effect, 500));
        var unit = (Unit)track.Parent;

        // The effect starts at 500 and now lasts 2000, so every container reaches 2500.
        effect.TotalTicks = 2000;

        Assert.Equal(2500, track.TotalTicks);
        Assert.Equal(2500, unit.TotalTicks);
        Assert.Equal(2500, scenario.TotalTicks);
        // With AutoSize off, the unit's own length of 700 replaces the 2500 computed from its
        // track.
        unit.AutoSize = false;
        unit.LocalTotalTicks = 700;
        Assert.Equal(700, scenario.TotalTicks);
    }

    [Theory]
    [InlineData(Mixing.Normal, 0.5f, 128, 0, 128)]
    [InlineData(Mixing.Lighten, 1f, 255, 0, 255)]
    [InlineData(Mixing.Darken, 1f, 0, 0, 0)]
    public void Unit_BlendsTheUpperTrackWithTheLowerTracksMixingAndItsOwnOpacity(Mixing lowerMixing, float upperOpacity, byte red, byte green, byte blue)
    {
        // A 1-by-1 raster with lamp 7 at point 0,0 (1 pixel, 3 colours). The frame's colour is
        // therefore read per lamp from LampColorsMap.
        var raster = new Raster { Id = 20, DimensionX = 1, DimensionY = 1 };
        var projection = new LampProjection(7, 1, 3);
        projection.AddPoint(new IntPoint(0, 0));
        raster.Projection = [projection];
        // This effect skips OnePoint, so its canvas comes from the raster set on the scenario.
        var (scenario, lower) = BuildScenario((new StaticColor { Id = 10, BackgroundColor = CompositeColor.RedColor, TotalTicks = 1000 }, 0));
        scenario.Raster = raster;
        var unit = (Unit)lower.Parent;
        var upper = new Track { Id = 5, Opacity = upperOpacity };
        upper.ChangeSequence(new Dictionary<Effect, long> { { new StaticColor { Id = 11, BackgroundColor = CompositeColor.BlueColor, TotalTicks = 1000 }, 0L } });
        // The blue track is added at layer 1 with Normal mixing, above the red track at layer 0.
        unit.Add(new TrackMixingInfo(upper, Mixing.Normal, 1));
        // Sets the lower track's mixing. The expected colours are an even mix at opacity 0.5 for
        // Normal, the per-channel maximum of red and blue for Lighten, and the per-channel minimum
        // for Darken.
        unit.Change(new Dictionary<Track, Mixing> { { lower, lowerMixing } });

        Assert.True(scenario.TryGetFrame(500, out var frame));
        Assert.Equal(new CompositeColor(red, green, blue), frame.LampColorsMap[7][0]);
    }
}
