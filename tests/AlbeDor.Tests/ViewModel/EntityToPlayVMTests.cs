using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Utils;
using AlbeDor.Tests.Model.Projects;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.PropertyGridItems.UnitVM;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// Rise and fade typed in the property panel of a playing entity (here a unit), recorded through
/// the history of the scenario room.
/// </summary>
[Collection(nameof(HistoryCommandBuilder))]
public class EntityToPlayVMTests
{
    [Fact]
    public void RiseAtTheSliderMaximum_RoundedAboveTheDuration_LeavesNoNegativeFade()
    {
        var scenarios = new ScenarioManager(new VersionControlManager(), null);
        var projectManager = ServiceDouble.Create<IProjectManager>();
        TimelineRoom.WithHistory(scenarios, projectManager);
        var unit = new Unit { Id = scenarios.GetNewCurrentId(), Name = "_1", AutoSize = false, LocalTotalTicks = 1260 };
        var unitVM = new UnitVM<Unit>(unit, []);

        // 1260 ticks show as 1.3 s, which is also the rise slider's maximum.
        unitVM.RiseTime = unitVM.GetVisualAppearenceMap(VisualAppearenceTypes.Standart).Single(x => x.PropertyName == nameof(unitVM.RiseTime)).Maximum;

        Assert.Equal((1260L, 0L), (unit.RiseTime, unit.FadeTime));
    }
}
