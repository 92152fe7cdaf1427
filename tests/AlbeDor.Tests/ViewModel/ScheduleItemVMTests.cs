/*
 * Tests that a scheduler row view model follows its schedule item. Sorting a schedule at a fixed
 * moment must update the row's last and next start and raise change notifications for both.
 * Editing the item's picked dates or weekdays must change the row's date text.
 */
using System.Globalization;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using AlbeDor.ViewModel.Blocks;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The scheduler's task row follows its model: the starts the schedule computes on every tick and
/// the dates the user picks.
/// </summary>
public class ScheduleItemVMTests
{
    [Fact]
    public void SortedSchedule_ShowsTheTaskStartsInItsRow()
    {
        // Fixes the current culture so the date text compared below doesn't depend on the
        // machine's regional settings.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var item = new LCScheduleItem
        {
            Scenario = new Scenario { Id = 1, Name = "Show" },
            SelectedWeekDays = WeekDays.TUE | WeekDays.THU,
            SpecifiedDateTime = DateTime.Today.Add(new TimeSpan(15, 0, 0)),
        };
        // The row is built and subscribed before sorting, so the notifications raised by the sort
        // are recorded.
        var row = new ScheduleItemVM(item);
        var changed = new List<string?>();
        row.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        var schedule = new LCSchedule(1, 0, "Schedule 1", 0, true) { ScheduleItems = [item] };

        // Tuesday, 7 May 2030, noon: the task last started on Thursday and starts again today.
        schedule.SortItems((_, isSunset) => isSunset ? new TimeSpan(20, 0, 0) : new TimeSpan(6, 0, 0), new DateTime(2030, 5, 7, 12, 0, 0));

        // Trace: 7 May 2030 is a Tuesday and the picked days are Tuesday and Thursday at 15:00.
        // The previous start is therefore Thursday 2 May at 15:00. Noon falls before 15:00, so the
        // next start is the same day at 15:00.
        Assert.Equal("02.05.2030 15:00:00", row.RealStartTimeAsString);
        Assert.Equal(new DateTime(2030, 5, 7, 15, 0, 0), row.NextStartTime);
        // Both names must appear, which shows that the row re-raised the values the schedule
        // changed on its item.
        Assert.Contains(nameof(ScheduleItemVM.RealStartTimeAsString), changed);
        Assert.Contains(nameof(ScheduleItemVM.NextStartTime), changed);
    }

    [Fact]
    public void PickedDates_AreShownAsRunsOfConsecutiveDays_AndPickedWeekDaysByTheirShortNames()
    {
        var item = new LCScheduleItem { SelectedWeekDays = WeekDays.SpecifiedDate };
        var row = new ScheduleItemVM(item);

        // 1 to 3 March are consecutive and join into one run, 10 March stands alone, and 12 to 13
        // March form a second run.
        item.SpecifiedDateTimes = [new(2024, 3, 1), new(2024, 3, 2), new(2024, 3, 3), new(2024, 3, 10), new(2024, 3, 12), new(2024, 3, 13)];

        Assert.Equal("01.03.24-03.03.24, 10.03.24, 12.03.24-13.03.24", row.DatesAsString);

        item.SpecifiedDateTimes = [];
        // With no picked dates and the work-day flags set, the text lists short day names, each
        // followed by a space, hence the trailing space.
        item.SelectedWeekDays = WeekDays.WorkDays;

        Assert.Equal("Mon Tue Wed Thu Fri ", row.DatesAsString);
    }
}
