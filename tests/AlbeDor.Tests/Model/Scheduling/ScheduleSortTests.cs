/*
 * Calls LCSchedule.SortItems at fixed moments, with a sun function that puts sunrise at 6:00 and
 * sunset at 20:00 on every date. Each test then checks which item is current, which is next, and
 * the start times each item computes. Item sets only a time of day on today's date, yet the
 * expected starts fall in 2030, so SortItems places that time on the days that the item's rule
 * allows around the given moment.
 */
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using Xunit;

namespace AlbeDor.Tests.Model.Scheduling;

/// <summary>
/// A schedule finds the task that runs now and the one that starts next, as the scheduler room
/// asks it on every tick (LCSchedule.SortItems).
/// </summary>
public class ScheduleSortTests
{
    // Tuesday, 7 May 2030, noon.
    private static readonly DateTime Now = new(2030, 5, 7, 12, 0, 0);

    /// <summary>
    /// The date is ignored, and isSunset chooses between the two fixed times.
    /// </summary>
    private static readonly Func<DateTime, bool, TimeSpan> SunAt6And20 =
        (_, isSunset) => isSunset ? new TimeSpan(20, 0, 0) : new TimeSpan(6, 0, 0);

    private static LCScheduleItem Item(WeekDays days, int hour, int minute = 0, params DateTime[] dates) => new()
    {
        SelectedWeekDays = days,
        SpecifiedDateTime = DateTime.Today.Add(new TimeSpan(hour, minute, 0)),
        SpecifiedDateTimes = dates.ToList(),
    };

    private static LCSchedule Schedule(params LCScheduleItem[] items) =>
        new(1, 0, "Schedule 1", 0, true) { ScheduleItems = items.ToList() };

    [Fact]
    public void SortItems_WeekDayTasks_RunTheLastStartedAndNameTheNextStart()
    {
        var everyEvening = Item(WeekDays.ALL, 18);
        var tuesdayAndThursday = Item(WeekDays.TUE | WeekDays.THU, 15);
        var schedule = Schedule(everyEvening, tuesdayAndThursday);

        schedule.SortItems(SunAt6And20, Now);

        // At Tuesday noon the 18:00 item last started on Monday evening, so it is the one running.
        Assert.Same(everyEvening, schedule.CurrentScheduleItem);
        Assert.Equal(new DateTime(2030, 5, 6, 18, 0, 0), everyEvening.RealStartTime);
        Assert.Equal(new DateTime(2030, 5, 7, 18, 0, 0), everyEvening.NextStartTime);
        // 15:00 today is the earliest start still ahead, earlier than 18:00 today, so the
        // Tuesday-and-Thursday item is next, with Thursday as its following start.
        Assert.Same(tuesdayAndThursday, schedule.NextScheduleItem);
        Assert.Equal(new DateTime(2030, 5, 7, 15, 0, 0), tuesdayAndThursday.RealStartTime);
        Assert.Equal(new DateTime(2030, 5, 9, 15, 0, 0), tuesdayAndThursday.NextStartTime);
    }

    [Fact]
    public void SortItems_DateTask_StartsOnItsDatesOnly()
    {
        var onTwoDates = Item(WeekDays.SpecifiedDate, 9, 30, new DateTime(2030, 5, 1), new DateTime(2030, 5, 20));
        var schedule = Schedule(onTwoDates);

        schedule.SortItems(SunAt6And20, Now);

        // 7 May is not one of its dates, so the run that started on 1 May is still current and 20
        // May is its next start.
        Assert.Same(onTwoDates, schedule.CurrentScheduleItem);
        Assert.Equal(new DateTime(2030, 5, 1, 9, 30, 0), onTwoDates.RealStartTime);
        Assert.Same(onTwoDates, schedule.NextScheduleItem);
        Assert.Equal(new DateTime(2030, 5, 20, 9, 30, 0), onTwoDates.NextStartTime);
    }

    [Fact]
    public void SortItems_TwoTasksStartingTogether_TheDateRuleWinsOverEveryDay()
    {
        var everyDay = Item(WeekDays.EveryDay, 10);
        var today = Item(WeekDays.SpecifiedDate, 10, 0, Now.Date);
        var schedule = Schedule(everyDay, today);

        schedule.SortItems(SunAt6And20, Now);

        Assert.Same(today, schedule.CurrentScheduleItem);
        Assert.Same(everyDay, schedule.NextScheduleItem);
        // Losing the tie at 10:00 today moves the every-day item to its next start, tomorrow at
        // 10:00.
        Assert.Equal(new DateTime(2030, 5, 8, 10, 0, 0), everyDay.RealStartTime);
    }

    [Fact]
    public void SortItems_SunsetTask_StartsAtSunsetMovedByItsMinutes()
    {
        var beforeSunset = Item(WeekDays.ALL, 0);
        // The expected start below shows that the hour 0 given to Item plays no part once the time
        // type is sunset.
        beforeSunset.TimeType = StartTimeType.Sunset;
        beforeSunset.Minutes = -30;
        var morning = Item(WeekDays.ALL, 8);
        var schedule = Schedule(morning, beforeSunset);

        // At 19:45 the sunset start, 20:00 less 30 minutes, is 19:30 and has already passed, while
        // the 8:00 item next starts tomorrow morning.
        schedule.SortItems(SunAt6And20, Now.Date.AddHours(19).AddMinutes(45));

        Assert.Same(beforeSunset, schedule.CurrentScheduleItem);
        Assert.Equal(Now.Date.AddHours(19).AddMinutes(30), beforeSunset.RealStartTime);
        Assert.Same(morning, schedule.NextScheduleItem);
    }
}
