/*
 * Checks that the schedule manager round-trips groups, schedules and tasks through Save and Load,
 * and that undoing the deletion of a group restores it. Each test builds its managers anew, and a
 * loading schedule manager gets its own scenario manager. A loaded task must point at the scenario
 * object held by that scenario manager. Dispose removes the random project folder after each test
 * if one was written.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Commands;
using AlbeDor.Serialization;
using Xunit;

namespace AlbeDor.Tests.Model.Scheduling;

/// <summary>
/// The control program saves the schedule groups after every change (Save) and loads
/// them with the project.
/// </summary>
public class ScheduleManagerTests : IDisposable
{
    /// <summary>
    /// This is only a path, and nothing here creates the folder, so Dispose deletes it only when it
    /// exists.
    /// </summary>
    private readonly string _projectFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public void Dispose()
    {
        if (Directory.Exists(_projectFolder))
        {
            Directory.Delete(_projectFolder, true);
        }
    }

    /// <summary>
    /// Both managers are returned so a test can add the scenarios that the schedule manager's tasks
    /// will refer to.
    /// </summary>
    private static (ScheduleManager Schedules, ScenarioManager Scenarios) CreateManagers()
    {
        var scenarios = new ScenarioManager(new VersionControlManager(), null);
        return (new ScheduleManager(new SettingsService(), new JsonSerializationManager(), scenarios), scenarios);
    }

    [Fact]
    public void SaveAndLoad_KeepGroupsSchedulesAndTasks()
    {
        var (manager, scenarios) = CreateManagers();
        var show = new Scenario { Id = scenarios.GetNewCurrentId(), Name = "Show" };
        scenarios.AddObjects(show);
        var group = new LCScheduleGroup(manager.GetNewCurrentId(), 0, "Facade", 80, 0, true, "front");
        var schedule = new LCSchedule(manager.GetNewCurrentId(), group.Id, "Weekdays", 0, true);
        schedule.ScheduleItems.Add(new LCScheduleItem
        {
            Id = manager.GetNewCurrentId(),
            Scenario = show,
            SelectedWeekDays = WeekDays.WorkDays,
            SpecifiedDateTime = new DateTime(2030, 5, 7, 21, 15, 0),
            DimmingLevel = 60,
        });
        group.Schedules.Add(schedule);
        manager.AddObjects(manager.PrepareSchedulesToAddOrSaveLoad([group]).Cast<LCObject>().ToArray());

        manager.Save(_projectFolder);
        var (loaded, loadedScenarios) = CreateManagers();
        // The loading side holds a scenario with the same name as the saved one but its own Id, 7,
        // and the task must be linked to exactly that object.
        loadedScenarios.AddObjects(new Scenario { Id = 7, Name = "Show" });
        Assert.True(loaded.Load(_projectFolder, null));

        var loadedGroup = Assert.Single(loaded.GetScheduleGroups());
        Assert.Equal(("Facade", 80, "front", true), (loadedGroup.Name, loadedGroup.DimmingLevel, loadedGroup.Description, loadedGroup.IsCurrent));
        var loadedSchedule = Assert.Single(loadedGroup.Schedules);
        Assert.Equal(loadedGroup.Id, loadedSchedule.ParentId);
        var task = Assert.Single(loadedSchedule.ScheduleItems);
        Assert.Same(loadedScenarios.GetLCObjectById(7), task.Scenario);
        Assert.Equal(WeekDays.WorkDays, task.SelectedWeekDays);
        // Only the time of day, 21:15, is compared, not the whole saved date.
        Assert.Equal(new TimeSpan(21, 15, 0), task.SpecifiedDateTime.TimeOfDay);
        Assert.Equal(60, task.DimmingLevel);
        // The loaded task must also be registered in the manager under its Id, not only be
        // reachable through its group.
        Assert.Same(task, loaded.GetLCObjectById(task.Id));
    }

    [Fact]
    public void DeletingTheOnlyGroup_ThenUndo_LeavesItAsItWas()
    {
        var (manager, _) = CreateManagers();
        var group = new LCScheduleGroup(manager.GetNewCurrentId(), 0, "Facade", 80, 0, true, "front");
        manager.AddObjects(manager.PrepareSchedulesToAddOrSaveLoad([group]).Cast<LCObject>().ToArray());
        var delete = new DeleteScheduleGroup(manager, group);

        delete.Execute();
        delete.Undo();

        // After delete and undo, the single group is back at Index 0, the position it had before.
        Assert.Equal(0, Assert.Single(manager.GetScheduleGroups()).Index);
    }
}
