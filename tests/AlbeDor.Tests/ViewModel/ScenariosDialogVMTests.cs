using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.DialogWindows;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The dialog that switches scenarios on and off, as the view shows it (IsVisible set by the window).
/// </summary>
public class ScenariosDialogVMTests
{
    [Fact]
    public void ShownDialog_ListsTheScenariosAndKeepsTheLastEnabledOneOn()
    {
        var scenarios = new ScenarioManager(new VersionControlManager(), null);
        scenarios.AddObjects(new Scenario { Id = 1, Name = "Show", IsEnabled = true }, new Scenario { Id = 2, Name = "Night", IsEnabled = false });
        var dialog = new ScenariosDialogVM(scenarios);

        dialog.IsVisible = true;

        Assert.Equal(["Show", "Night"], dialog.ScenarioItems.Select(x => x.Name));
        Assert.Equal([true, false], dialog.ScenarioItems.Select(x => x.IsEnabled));
        Assert.False(dialog.ScenarioItems[0].CheckEnabled);
        Assert.True(dialog.ApproveCommand.CanExecute(null));
    }
}
