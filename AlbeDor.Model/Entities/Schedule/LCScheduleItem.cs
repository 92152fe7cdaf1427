using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Enums;
using Newtonsoft.Json;

namespace AlbeDor.Model.Entities.Schedule
{
    /// <summary>
    /// A task of a schedule: play Scenario from a time of day, on the selected week days or, with no
    /// day selected, on the dates in SpecifiedDateTimes. The time of day is the time part of
    /// SpecifiedDateTime, or sunrise or sunset moved by Minutes. Every change is reported through
    /// Changed with the property's name.
    /// </summary>
    public class LCScheduleItem : LCScheduleObject, IComparable<LCScheduleItem>
    {
        public event Action<string> Changed;

        private Scenario _scenario;
        private WeekDays _selectedWeekDays;
        private DateTime _specifiedDateTime = DateTime.Today;
        private List<DateTime> _specifiedDateTimes = new();
        private DateTime _specifiedDateTimeFinish = DateTime.Today;
        private StartTimeType _timeType = StartTimeType.Time;
        private FinishTimeType _finishTimeType = FinishTimeType.Time;
        private int _minutes;
        private int _minutesFinish;
        private bool _isLooped;
        private bool _isFinishEnabled;
        private int _dimmingLevel = 100;
        private DateTime _nextStartTime;
        private DateTime _realStartTime;

        /// <summary>
        /// The scenario is saved by name and found again when the schedule is loaded.
        /// </summary>
        [JsonIgnore]
        public Scenario Scenario
        {
            get => _scenario;
            set
            {
                if (_scenario == value) return;
                _scenario = value;
                ScenarioName = value?.Name;
                OnChanged(nameof(Scenario));
            }
        }

        public string ScenarioName { get; set; }

        public WeekDays SelectedWeekDays
        {
            get => _selectedWeekDays;
            set => Set(ref _selectedWeekDays, value);
        }

        /// <summary>
        /// Its time part is the start time of a task started at a fixed time.
        /// </summary>
        public DateTime SpecifiedDateTime
        {
            get => _specifiedDateTime;
            set => Set(ref _specifiedDateTime, value);
        }

        /// <summary>
        /// The dates the task starts on when no week day is selected.
        /// </summary>
        public List<DateTime> SpecifiedDateTimes
        {
            get => _specifiedDateTimes;
            set
            {
                _specifiedDateTimes = value ?? new List<DateTime>();
                OnChanged(nameof(SpecifiedDateTimes));
            }
        }

        public DateTime SpecifiedDateTimeFinish
        {
            get => _specifiedDateTimeFinish;
            set => Set(ref _specifiedDateTimeFinish, value);
        }

        public StartTimeType TimeType
        {
            get => _timeType;
            set => Set(ref _timeType, value);
        }

        public FinishTimeType FinishTimeType
        {
            get => _finishTimeType;
            set => Set(ref _finishTimeType, value);
        }

        /// <summary>
        /// Offset from sunrise or sunset, in minutes; negative is before.
        /// </summary>
        public int Minutes
        {
            get => _minutes;
            set => Set(ref _minutes, value);
        }

        public int MinutesFinish
        {
            get => _minutesFinish;
            set => Set(ref _minutesFinish, value);
        }

        public bool IsLooped
        {
            get => _isLooped;
            set => Set(ref _isLooped, value);
        }

        public bool IsFinishEnabled
        {
            get => _isFinishEnabled;
            set => Set(ref _isFinishEnabled, value);
        }

        /// <summary>
        /// 0..100, multiplied with the group's level.
        /// </summary>
        public int DimmingLevel
        {
            get => _dimmingLevel;
            set => Set(ref _dimmingLevel, value);
        }

        /// <summary>
        /// The start after the one the schedule works with, set when the schedule sorts its items.
        /// </summary>
        [JsonIgnore]
        public DateTime NextStartTime
        {
            get => _nextStartTime;
            set => Set(ref _nextStartTime, value);
        }

        /// <summary>
        /// The start the schedule works with: for the current task when it started, for the next
        /// task when it starts. DateTime.MaxValue for a repeating task that never starts.
        /// </summary>
        [JsonIgnore]
        public DateTime RealStartTime
        {
            get => _realStartTime;
            set => Set(ref _realStartTime, value);
        }

        /// <summary>
        /// The start of the task as current task.
        /// </summary>
        [JsonIgnore]
        public DateTime Start1 => RealStartTime;

        /// <summary>
        /// The start of the task as next task.
        /// </summary>
        [JsonIgnore]
        public DateTime Start2 => NextStartTime;

        /// <summary>
        /// The start on the day of the given date: the fixed time, or the sunrise or sunset of that
        /// day (getCelestialTime(date, isSunset)) moved by Minutes.
        /// </summary>
        internal DateTime GetStartTime(DateTime date, Func<DateTime, bool, TimeSpan> getCelestialTime)
        {
            return TimeType switch
            {
                StartTimeType.Sunrize => date.Date + getCelestialTime(date.Date, false) + TimeSpan.FromMinutes(Minutes),
                StartTimeType.Sunset => date.Date + getCelestialTime(date.Date, true) + TimeSpan.FromMinutes(Minutes),
                _ => date.Date + SpecifiedDateTime.TimeOfDay,
            };
        }

        /// <summary>
        /// Whether the task starts on the day of the date: one of its week days or, with none
        /// selected, one of its dates.
        /// </summary>
        internal bool StartsOn(DateTime date)
        {
            if (SelectedWeekDays == WeekDays.SpecifiedDate)
            {
                return SpecifiedDateTimes.Any(x => x.Date == date.Date);
            }
            return SelectedWeekDays.HasFlag(date.DayOfWeek.Convert());
        }

        /// <summary>
        /// Tasks are ordered by their kind of start (fixed time, sunrise, sunset), then by time of
        /// day or offset.
        /// </summary>
        public int CompareTo(LCScheduleItem other)
        {
            if (other == null) return 1;
            if (TimeType != other.TimeType)
            {
                return TimeType.CompareTo(other.TimeType);
            }
            return TimeType == StartTimeType.Time
                ? SpecifiedDateTime.TimeOfDay.CompareTo(other.SpecifiedDateTime.TimeOfDay)
                : Minutes.CompareTo(other.Minutes);
        }

        /// <summary>
        /// Stores a value that differs and reports the change by the property's name.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            OnChanged(propertyName);
        }

        private void OnChanged(string propertyName)
        {
            Changed?.Invoke(propertyName);
        }
    }
}
