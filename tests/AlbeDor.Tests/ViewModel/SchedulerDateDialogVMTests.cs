using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.DialogWindows;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The dialog that edits a scheduler task opens with the values the task holds.
/// </summary>
public class SchedulerDateDialogVMTests
{
    [Fact]
    public void Dialog_OpensWithTheTasksRepeatFlag()
    {
        var task = new ScheduleItemVM(new LCScheduleItem { IsLooped = false });

        var dialog = new SchedulerDateDialogVM(task, new ProjectInfo(), new ScenarioManager(new VersionControlManager(), null));

        Assert.False(dialog.Repeat);
    }
}
