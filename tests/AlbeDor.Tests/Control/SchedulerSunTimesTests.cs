using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using AlbeDor.Control.ViewModels;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.ViewModel.Rooms;
using Xunit;

namespace AlbeDor.Tests.Control;

/// <summary>
/// The Control scheduler starts sunrise and sunset tasks at the sun times of the project's place: on
/// every tick its schedule room sorts the current schedule (LCSchedule.SortItems) with its own
/// GetCelestialTime, after UpdateCelestial has read the place and its time zone on the scheduler's
/// start. The room is a WPF view model whose constructor cannot run here, so it is made without it
/// and given the project manager and the four sun-time caches that the constructor would give it.
/// </summary>
public class SchedulerSunTimesTests
{
    private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    [Theory]
    [InlineData("52.52, 13.405", "2030-06-21", StartTimeType.Sunset, -15, "2030-06-21 21:18")] // Berlin, summer time (UTC+2)
    [InlineData("35.68, 139.77", "2030-12-20", StartTimeType.Sunrize, 0, "2030-12-20 06:46")] // Tokyo (UTC+9)
    [InlineData("34.05, -118.24", "2030-12-20", StartTimeType.Sunset, 0, "2030-12-20 16:47")] // Los Angeles (UTC-8)
    public void SortItems_WithTheRoomsSunTimes_StartsATaskAtTheLocalSunTimeOfItsOwnDate(string place, string date, StartTimeType sunTime, int minutes, string start)
    {
        var day = DateTime.Parse(date, CultureInfo.InvariantCulture);
        var task = new LCScheduleItem { SelectedWeekDays = WeekDays.SpecifiedDate, SpecifiedDateTimes = [day], TimeType = sunTime, Minutes = minutes };
        var schedule = new LCSchedule(1, 0, "Schedule 1", 0, true) { ScheduleItems = [task] };

        schedule.SortItems(CelestialTimeOfTheRoomAt(place), day.AddDays(-1));

        var expected = DateTime.Parse(start, CultureInfo.InvariantCulture);
        Assert.InRange(task.RealStartTime, expected.AddMinutes(-2), expected.AddMinutes(2));
    }

    private static Func<DateTime, bool, TimeSpan> CelestialTimeOfTheRoomAt(string place)
    {
        var room = (SchedulerRoomVM)RuntimeHelpers.GetUninitializedObject(typeof(SchedulerRoomVM));
        typeof(RoomVM).GetField("_projectManager", Private)!.SetValue(room, ProjectManagerAt.Create(place));
        foreach (var cache in new[] { "_lastSunriseCache", "_nextSunriseCache", "_lastSunsetCache", "_nextSunsetCache" })
        {
            typeof(SchedulerRoomVM).GetField(cache, Private)!.SetValue(room, new Dictionary<DateTime, TimeSpan>());
        }
        typeof(SchedulerRoomVM).GetMethod("UpdateCelestial", Private)!.Invoke(room, null);
        return typeof(SchedulerRoomVM).GetMethod("GetCelestialTime", Private)!.CreateDelegate<Func<DateTime, bool, TimeSpan>>(room);
    }

    /// <summary>
    /// A project manager whose current project lies at the given coordinates; the room asks it
    /// nothing else.
    /// </summary>
    public class ProjectManagerAt : DispatchProxy
    {
        private Project _project = null!;

        public static IProjectManager Create(string coordinates)
        {
            var manager = Create<IProjectManager, ProjectManagerAt>();
            ((ProjectManagerAt)(object)manager)._project = new Project { ProjectInfo = new ProjectInfo { ObjectCoordinates = coordinates } };
            return manager;
        }

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => _project;
    }
}
