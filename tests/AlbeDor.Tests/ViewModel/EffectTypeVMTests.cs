/*
 * Builds a scenario whose track holds one StaticColor effect, registers it with the scenario
 * manager, and sets up a room with history. It then chooses a Flame item in the effect type
 * selector. The track must end up holding the flame, with the replaced effect's 1000 ticks, and
 * one undo must put the original effect back.
 */
using System.Reflection;
using AlbeDor.CommonEntities;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Tests.Model.Projects;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The effect type selector of an effect: the chosen item replaces the effect in its track, as the
/// history command builder of the scenario room records it.
/// </summary>
[Collection(nameof(HistoryCommandBuilder))]
public class EffectTypeVMTests
{
    /// <summary>
    /// xUnit creates the class for each test, so each test gets a new scenario manager.
    /// </summary>
    private readonly ScenarioManager _scenarios = new(new VersionControlManager(), null);

    [Fact]
    public void ChosenItem_ReplacesTheEffectWithTheEffectItsFuncMakes()
    {
        // The room must exist first, because the EffectTypeVM below is given only the effect and
        // still records its change in this room's history.
        var room = TimelineRoom.WithHistory(_scenarios, ServiceDouble.Create<IProjectManager>(),
            DispatchProxy.Create<ISelection, EmptySelection>());
        var scenario = _scenarios.CreateDefaultScenario();
        var task = new ScenarioTask { Id = _scenarios.GetNewCurrentId() };
        var unit = new Unit { Id = _scenarios.GetNewCurrentId() };
        var track = new Track { Id = _scenarios.GetNewCurrentId() };
        var red = new StaticColor { Id = _scenarios.GetNewCurrentId(), Name = "Red", UseRasterSizeForCanvas = false, CanvasSize = new IntPoint(1, 1), TotalTicks = 1000 };
        var fire = new Flame { Id = _scenarios.GetNewCurrentId(), Name = "Fire", UseRasterSizeForCanvas = false, CanvasSize = new IntPoint(1, 1) };
        scenario.AddRange([task]);
        // These calls link task, unit, track and effect, each at offset or index 0, so the effect
        // can be found through the scenario.
        task.ChangeSequence(new Dictionary<Unit, long> { { unit, 0L } });
        unit.Add(new TrackMixingInfo(track, index: 0));
        track.ChangeSequence(new Dictionary<Effect, long> { { red, 0L } });
        _scenarios.AddObjects(scenario);

        // Fire is made without TotalTicks, so the 1000 checked below is carried over from red.
        new EffectTypeVM(red).SelectedItem = new CategoryTypeVM("Flame", true, () => fire);

        Assert.Equal([fire], track.Entities);
        Assert.Equal(1000, fire.TotalTicks);

        room.History.Undo();

        Assert.Equal([red], track.Entities);
    }
}
