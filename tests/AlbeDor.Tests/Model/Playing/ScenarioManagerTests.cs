/*
 * Builds one scenario tree in a ScenarioManager (a task holding a unit holding a track with a
 * gradient, a fill and a transition between them) and checks that the tree survives two trips:
 * written to a temporary folder and read by a second manager, and removed from and added back to
 * the same manager. BuildScenario is shared by both tests and registers the tree only once it is
 * fully linked. Both tests compare the object count from GetPrimitives<LCObject> before and after,
 * so an object dropped anywhere in the tree shows up as a mismatch.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using Xunit;

namespace AlbeDor.Tests.Model.Playing;

/// <summary>
/// Scenarios written to the project's scenarios folder and read back by another manager.
/// </summary>
public class ScenarioManagerTests
{
    private static Scenario BuildScenario(ScenarioManager manager)
    {
        // The default scenario is the root, and every child below takes a fresh Id from the same
        // manager.
        var scenario = manager.CreateDefaultScenario();
        var task = new ScenarioTask { Id = manager.GetNewCurrentId(), Name = "_1" };
        var unit = new Unit { Id = manager.GetNewCurrentId(), Name = "_1" };
        var track = new Track { Id = manager.GetNewCurrentId(), Name = "_1", Opacity = 0.5f };
        var gradient = ScenarioFrameTests.OnePoint(new Gradient
        {
            Id = manager.GetNewCurrentId(),
            FillStyle = FillStyles.ByBox,
            ColorsPalette = [CompositeColor.GreenColor, CompositeColor.BlueColor],
            Speed = 3,
        }, 1000);
        var fill = ScenarioFrameTests.OnePoint(new Fill { Id = manager.GetNewCurrentId(), CompColor = CompositeColor.GreenColor, FillStyle = FillStyles.Circle, Repeat = 2 }, 1000);
        // After saving and reloading, this transition is expected to report 400 TotalTicks, not
        // the 600 given here.
        var transition = new Transition(gradient, fill, 600) { Id = manager.GetNewCurrentId(), TransitionType = TransitionType.Fading };
        scenario.AddRange([task]);
        task.ChangeSequence(new Dictionary<Unit, long> { { unit, 200L } });
        unit.Add(new TrackMixingInfo(track, Mixing.Lighten, 0));
        // The effects start at 0 and 600 with the transition joining them, and the load test reads
        // these starts back as the track's keys in this order.
        track.ChangeSequence(new Dictionary<Effect, long> { { gradient, 0L }, { fill, 600L } }, null, [transition]);
        // Registered last, after every link is in place.
        manager.AddObjects(scenario);
        return scenario;
    }

    [Fact]
    public void SavedScenarios_LoadWithTheirTreeAndSettings()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var manager = new ScenarioManager(new VersionControlManager(), null);
            var saved = BuildScenario(manager);
            manager.SaveScenarios(folder, "Project");

            var loader = new ScenarioManager(new VersionControlManager(), null);
            // A fresh manager reads the folder, so every value checked below comes from the
            // written files; LoadScenarios reports success with true.
            Assert.True(loader.LoadScenarios(folder, [], [], true));

            var scenario = Assert.Single(loader.GetPrimitives<Scenario>());
            Assert.Equal(saved.Name, scenario.Name);
            // Equal totals mean every registered object was written and read, not only the
            // scenario.
            Assert.Equal(manager.GetPrimitives<LCObject>().Count, loader.GetPrimitives<LCObject>().Count);
            var task = Assert.Single(scenario.ScenarioTasks);
            var (unitStart, unit) = Assert.Single(task.StartToEntityDictionary);
            Assert.Equal(200, unitStart);
            var track = Assert.Single(unit.Tracks);
            Assert.Equal(Mixing.Lighten, unit.TrackToMixingDictionary[track]);
            Assert.Equal(0.5f, track.Opacity);
            Assert.Equal([0L, 600L], track.StartToEntityDictionary.Keys);
            var gradient = Assert.IsType<Gradient>(track.Entities[0]);
            Assert.Equal(FillStyles.ByBox, gradient.FillStyle);
            Assert.Equal(3, gradient.Speed);
            Assert.Equal([CompositeColor.GreenColor, CompositeColor.BlueColor], gradient.ColorsPalette);
            Assert.Equal(new IntPoint(1, 1), gradient.CanvasSize);
            var fill = Assert.IsType<Fill>(track.Entities[1]);
            Assert.Equal(FillStyles.Circle, fill.FillStyle);
            Assert.Equal(CompositeColor.GreenColor, fill.CompColor);
            var transition = Assert.Single(track.Transitions);
            Assert.Equal(TransitionType.Fading, transition.TransitionType);
            Assert.Equal(400, transition.TotalTicks);
            Assert.Equal(saved.TotalTicks, scenario.TotalTicks);
        }
        finally
        {
            // Runs in finally so that a failed assertion still removes the folder and its files.
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void RemovedScenario_TakesItsObjectsAlong_AndComesBackWhole()
    {
        var manager = new ScenarioManager(new VersionControlManager(), null);
        var scenario = BuildScenario(manager);
        var count = manager.GetPrimitives<LCObject>().Count;

        manager.RemoveObjects(scenario);
        // Removing only the scenario empties the manager, so its task, unit, track, effects and
        // transition go with it.
        Assert.Empty(manager.GetPrimitives<LCObject>());
        manager.AddObjects(scenario);

        Assert.Equal(count, manager.GetPrimitives<LCObject>().Count);
    }
}
