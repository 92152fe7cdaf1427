/*
 * Pairs a schedule item with computed start and next times and ranks it by its day selection.
 * SetRealTime writes those times back into the item.
 */
using System;

using AlbeDor.Model.Enums;

namespace AlbeDor.Model.Entities.Schedule;

public class TimeTrigger
{
    private readonly DateTime _lastTime;

    public TimeTrigger(DateTime startTime, DateTime nextTime, DateTime lastTime, LCScheduleItem scheduleItem)
    {
        StartTime = startTime;
        NextTime = nextTime;
        ScheduleItem = scheduleItem;
        _lastTime = lastTime;

        // A specified date gets 0, a single weekday 1, work or weekend days 2, every day 3, and
        // anything else 5. scheduleItem must not be null, since it is read here.
        Priority = scheduleItem.SelectedWeekDays switch
        {
            WeekDays.SpecifiedDate => 0,
            WeekDays.Monday or
            WeekDays.Tuesday or
            WeekDays.Wednesday or
            WeekDays.Thursday or
            WeekDays.Friday or
            WeekDays.Saturday or
            WeekDays.Sunday => 1,
            WeekDays.WorkDays or
            WeekDays.WeekendDays => 2,
            WeekDays.EveryDay => 3,
            _ => 5,
        };
    }

    public int Priority { get; }
    public DateTime StartTime { get; }
    public DateTime NextTime { get; }
    public LCScheduleItem ScheduleItem { get; }

    public void SetRealTime()
    {
        if (ScheduleItem.SelectedWeekDays == WeekDays.SpecifiedDate)
        {
            ScheduleItem.RealStartTime = StartTime;
        }
        else
        {
            // A start equal to the last time becomes DateTime.MaxValue; for example, start and
            // last both at 08:00 give MaxValue. A specified date keeps its start in every case.
            ScheduleItem.RealStartTime = StartTime != _lastTime ? StartTime : DateTime.MaxValue;
        }

        ScheduleItem.NextStartTime = NextTime;
    }
}
