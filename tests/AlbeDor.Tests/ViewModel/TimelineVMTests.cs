/*
 * Builds a scenario whose track holds two 1000-tick effects, red at 0 and blue at 1000, and opens
 * the player timeline on blue over a player service double. It then moves blue to 2000 through a
 * separate TrackLine over the same track. The timeline's ruler must follow the moved effect.
 */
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
using AlbeDor.ViewModel.Controls.ScenarioTimeline;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The player timeline of the scenario editor for a selected effect, with no player behind it.
/// </summary>
[Collection(nameof(HistoryCommandBuilder))]
public class TimelineVMTests
{
    private readonly ScenarioManager _scenarios = new(new VersionControlManager(), null);

    /// <summary>
    /// Each effect gets a new id from the scenario manager and lasts 1000 ticks on a 1×1 canvas,
    /// not the raster's size.
    /// </summary>
    private StaticColor Effect(string name) => new()
    {
        Id = _scenarios.GetNewCurrentId(), Name = name, UseRasterSizeForCanvas = false, CanvasSize = new IntPoint(1, 1), TotalTicks = 1000,
    };

    [Fact]
    public void ShownEffectMovedInItsTrack_MovesTheRulerWithIt()
    {
        TimelineRoom.WithHistory(_scenarios, ServiceDouble.Create<IProjectManager>());
        var (red, blue) = (Effect("Red"), Effect("Blue"));
        var scenario = _scenarios.CreateDefaultScenario();
        var task = new ScenarioTask { Id = _scenarios.GetNewCurrentId() };
        var unit = new Unit { Id = _scenarios.GetNewCurrentId() };
        var track = new Track { Id = _scenarios.GetNewCurrentId() };
        scenario.AddRange([task]);
        task.ChangeSequence(new Dictionary<Unit, long> { { unit, 0L } });
        unit.Add(new TrackMixingInfo(track, index: 0));
        track.ChangeSequence(new Dictionary<Effect, long> { { red, 0L }, { blue, 1000L } });
        _scenarios.AddObjects(scenario);
        // The timeline is created before the move, so its ruler has to update without being told
        // directly.
        var timeline = new TimelineVM(ServiceDouble.Create<IScenarioPlayer>(), _scenarios, blue);

        var trackLine = new TrackLine(track, _scenarios);
        trackLine.TimeLineItems.Single(i => i.Id == blue.Id).Start = 2000;
        trackLine.Move();

        // Blue now spans 2000 to 3000, and the ruler runs from 1500 to 3100, which leaves 500
        // ticks before its start and 100 after its end.
        Assert.Equal((1500L, 3100L), (timeline.Ruler.From, timeline.Ruler.To));
    }
}
