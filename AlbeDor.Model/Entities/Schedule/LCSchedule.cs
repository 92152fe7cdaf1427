using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AlbeDor.Model.Entities.Schedule
{
    /// <summary>
    /// One schedule of a group: its tasks, and which of them runs now (the one that started last)
    /// and which runs next. The group plays its current schedule. Changes of IsCurrent and of the
    /// current and next task are reported through Changed with the property's name.
    /// </summary>
    public class LCSchedule : LCScheduleObject
    {
        /// <summary>
        /// Days looked back and ahead for a task's start on its week days: a week and a day, so a
        /// start late in the day a week ago is still found.
        /// </summary>
        private const int SearchDays = 8;

        public event Action<string> Changed;

        private bool _isCurrent;
        private LCScheduleItem _currentScheduleItem;
        private LCScheduleItem _nextScheduleItem;

        public LCSchedule(int id, int parentId, string name, int index, bool isCurrent)
        {
            Id = id;
            SaveParentId = parentId;
            Name = name;
            Index = index;
            _isCurrent = isCurrent;
            ScheduleItems = new List<LCScheduleItem>();
        }

        /// <summary>
        /// Position in the group, from 0.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// The schedule the group plays.
        /// </summary>
        public bool IsCurrent
        {
            get => _isCurrent;
            set
            {
                if (_isCurrent == value) return;
                _isCurrent = value;
                Changed?.Invoke(nameof(IsCurrent));
            }
        }

        /// <summary>
        /// The schedule shown for editing.
        /// </summary>
        public bool IsSelected { get; set; }

        public List<LCScheduleItem> ScheduleItems { get; set; }

        [JsonIgnore]
        public LCScheduleItem CurrentScheduleItem
        {
            get => _currentScheduleItem;
            private set
            {
                if (_currentScheduleItem == value) return;
                _currentScheduleItem = value;
                Changed?.Invoke(nameof(CurrentScheduleItem));
            }
        }

        [JsonIgnore]
        public LCScheduleItem NextScheduleItem
        {
            get => _nextScheduleItem;
            private set
            {
                if (_nextScheduleItem == value) return;
                _nextScheduleItem = value;
                Changed?.Invoke(nameof(NextScheduleItem));
            }
        }

        /// <summary>
        /// Finds the current and the next task as of now; getCelestialTime(date, isSunset) gives
        /// the time of day of that date's sunrise or sunset.
        /// </summary>
        public void SortItems(Func<DateTime, bool, TimeSpan> getCelestialTime)
        {
            SortItems(getCelestialTime, DateTime.Now);
        }

        /// <summary>
        /// The current task is the one whose last start is the latest at or before now; of tasks
        /// starting at the same time the more specific rule wins (a date before a week day before
        /// work or weekend days before every day). The next task is the task that starts first after
        /// now, the current one included. The current task's RealStartTime
        /// becomes its last start, every other task's its coming start, and NextStartTime the start
        /// after that.
        /// </summary>
        public void SortItems(Func<DateTime, bool, TimeSpan> getCelestialTime, DateTime now)
        {
            var starts = ScheduleItems
                .Select(item => (Item: item,
                    Last: FindLastStart(item, now, getCelestialTime),
                    Next: FindNextStart(item, now, getCelestialTime)))
                .ToList();

            var current = starts
                .Where(x => x.Last.HasValue)
                .Select(x => new TimeTrigger(x.Last.Value, x.Next ?? DateTime.MaxValue, DateTime.MinValue, x.Item))
                .OrderByDescending(x => x.StartTime)
                .ThenBy(x => x.Priority)
                .FirstOrDefault();

            var triggers = new List<TimeTrigger>();
            foreach (var (item, _, next) in starts)
            {
                if (item == current?.ScheduleItem)
                {
                    triggers.Add(current);
                    continue;
                }
                var following = next.HasValue ? FindNextStart(item, next.Value, getCelestialTime) : null;
                triggers.Add(new TimeTrigger(next ?? DateTime.MinValue, following ?? DateTime.MaxValue, DateTime.MinValue, item));
            }
            triggers.ForEach(x => x.SetRealTime());

            // The current task takes part with the start after its running one.
            var nextItem = triggers
                .Where(x => x != current && x.StartTime > now)
                .Select(x => (Start: x.StartTime, x.Priority, Item: x.ScheduleItem))
                .Concat(current != null && current.NextTime != DateTime.MaxValue
                    ? new[] { (Start: current.NextTime, current.Priority, Item: current.ScheduleItem) }
                    : Array.Empty<(DateTime Start, int Priority, LCScheduleItem Item)>())
                .OrderBy(x => x.Start)
                .ThenBy(x => x.Priority)
                .Select(x => x.Item)
                .FirstOrDefault();

            CurrentScheduleItem = current?.ScheduleItem;
            NextScheduleItem = nextItem;
        }

        private static DateTime? FindLastStart(LCScheduleItem item, DateTime now, Func<DateTime, bool, TimeSpan> getCelestialTime)
        {
            var starts = GetStartDays(item, now.Date.AddDays(-SearchDays), now.Date)
                .Select(day => item.GetStartTime(day, getCelestialTime))
                .Where(start => start <= now)
                .ToList();
            return starts.Count == 0 ? null : starts.Max();
        }

        private static DateTime? FindNextStart(LCScheduleItem item, DateTime after, Func<DateTime, bool, TimeSpan> getCelestialTime)
        {
            var starts = GetStartDays(item, after.Date, after.Date.AddDays(SearchDays))
                .Select(day => item.GetStartTime(day, getCelestialTime))
                .Where(start => start > after)
                .ToList();
            return starts.Count == 0 ? null : starts.Min();
        }

        /// <summary>
        /// The days from first to last the task starts on; a task with dates gives its dates in
        /// that span, whatever the span.
        /// </summary>
        private static IEnumerable<DateTime> GetStartDays(LCScheduleItem item, DateTime first, DateTime last)
        {
            if (item.SelectedWeekDays == Enums.WeekDays.SpecifiedDate)
            {
                return item.SpecifiedDateTimes.Select(x => x.Date).Distinct();
            }
            return Enumerable.Range(0, (last - first).Days + 1)
                .Select(x => first.AddDays(x))
                .Where(item.StartsOn);
        }
    }
}
