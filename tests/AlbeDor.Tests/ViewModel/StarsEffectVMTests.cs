/*
 * Checks that a colour edit made through the stars panel becomes a history command. After undo,
 * both the model's colour stack and the panel's colour items are back to one white colour. Tests
 * in this xUnit collection don't run in parallel, because each one replaces the shared current
 * history builder.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Utils;
using AlbeDor.Tests.Model.Projects;
using AlbeDor.ViewModel.PropertyGridItems.Effects;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The stars effect's panel: its edits become history commands of the scenario room.
/// </summary>
[Collection(nameof(HistoryCommandBuilder))]
public class StarsEffectVMTests
{
    [Fact]
    public void UndoneColourEdit_ShowsTheOldColourInTheStack()
    {
        var scenarios = new ScenarioManager(new VersionControlManager(), null);
        var projectManager = ServiceDouble.Create<IProjectManager>();
        var room = TimelineRoom.WithHistory(scenarios, projectManager);
        var stars = new Stars { Id = 1, Name = "Stars" };
        var panel = new StarsEffectVM<Stars>(stars, null!);

        // Setting the model of the first colour item is the edit being recorded.
        panel.ColorStack.ColorItemsVm[0].Model = CompositeColor.RedColor;
        room.History.Undo();

        Assert.Equal([CompositeColor.WhiteColor], stars.ColorStack);
        Assert.Equal([CompositeColor.WhiteColor], panel.ColorStack.ColorItemsVm.Select(c => c.Model));
    }
}
