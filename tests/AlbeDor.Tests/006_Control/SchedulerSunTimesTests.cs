using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using CoordinateSharp;
using GeoTimeZone;
using TimeZoneConverter;
using Xunit;

namespace AlbeDor.Tests.Control;

/// <summary>
/// The Control scheduler starts sunrise and sunset tasks at the sun times of the project's place. On
/// every tick its schedule room sorts the current schedule (LCSchedule.SortItems) with its celestial
/// time: sunrise or sunset of the day (CoordinateSharp) at the project's coordinates, moved from UTC by
/// the base offset of the place's time zone (GeoTimeZone, TimeZoneConverter). That room is a WPF view
/// model, so the function is built here as SchedulerRoomVM.UpdateCelestial and GetCelestialTime build it.
/// </summary>
public class SchedulerSunTimesTests
{
    [Fact]
    public void SortItems_ForAProjectInMoscow_StartsTheSunriseAndSunsetTasksAtMoscowsSunriseAndSunset()
    {
        var projectInfo = new ProjectInfo { ObjectCoordinates = "55.7539, 37.6208" };
        var sunriseTask = new LCScheduleItem { SelectedWeekDays = WeekDays.ALL, TimeType = StartTimeType.Sunrize };
        var sunsetTask = new LCScheduleItem { SelectedWeekDays = WeekDays.ALL, TimeType = StartTimeType.Sunset };
        var schedule = new LCSchedule(1, 0, "Schedule 1", 0, true) { ScheduleItems = [sunriseTask, sunsetTask] };
        // 21 June 2024 at noon in Moscow (UTC+3 all year): the sun rose at 03:44 and sets at 21:18.
        var now = new DateTime(2024, 6, 21, 12, 0, 0);

        schedule.SortItems(CelestialTime(projectInfo, now), now);

        Assert.Same(sunriseTask, schedule.CurrentScheduleItem);
        AssertAbout(new DateTime(2024, 6, 21, 3, 44, 0), sunriseTask.RealStartTime);
        Assert.Same(sunsetTask, schedule.NextScheduleItem);
        AssertAbout(new DateTime(2024, 6, 21, 21, 18, 0), sunsetTask.RealStartTime);
    }

    /// <summary>
    /// SchedulerRoomVM.UpdateCelestial (place and zone offset) and GetCelestialTime (the day's next
    /// sunrise or sunset, the last one when that is past), with the room's clock at now.
    /// </summary>
    private static Func<DateTime, bool, TimeSpan> CelestialTime(ProjectInfo projectInfo, DateTime now)
    {
        var (latitude, longitude) = projectInfo.GetCoordinates();
        var timeZone = TimeZoneLookup.GetTimeZone(latitude, longitude);
        var utcOffset = TZConvert.GetTimeZoneInfo(timeZone.Result).BaseUtcOffset;
        return (dateTime, isSunset) =>
        {
            TimeSpan time;
            if (isSunset)
            {
                time = Celestial.Get_Next_SunSet(latitude, longitude, dateTime.Date).TimeOfDay;
                if (now > dateTime.Date + time)
                    time = Celestial.Get_Last_SunSet(latitude, longitude, dateTime.Date).TimeOfDay;
            }
            else
            {
                time = Celestial.Get_Next_SunRise(latitude, longitude, dateTime.Date).TimeOfDay;
                if (now > dateTime.Date + time)
                    time = Celestial.Get_Last_SunRise(latitude, longitude, dateTime.Date).TimeOfDay;
            }
            return time + utcOffset;
        };
    }

    private static void AssertAbout(DateTime expected, DateTime actual)
    {
        Assert.InRange(actual, expected.AddMinutes(-2), expected.AddMinutes(2));
    }
}
