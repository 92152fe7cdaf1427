/*
 * Wraps one schedule entry model for binding. Most getters and setters pass straight through to
 * the model, while the date, start-time and finish-time texts are cached strings rebuilt by the
 * Update methods. The constructor builds those texts once and then subscribes to the model's
 * Changed event. From then on, ModelChanged maps each model property name to the texts and
 * notifications it affects, then raises this object's own Changed. Release must be called when the
 * wrapper is discarded so the model stops calling it. Items sort by delegating to the model's own
 * comparison.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Blocks
{
    public class ScheduleItemVM : Notifier, IComparable<ScheduleItemVM>
    {
        #region public event Action Changed

        /// <summary>
        /// Raised once per model change notification, including property names that ModelChanged
        /// does not list, so listeners can refresh after any model edit.
        /// </summary>
        public event Action Changed;

        #endregion

        #region public ctor

        public ScheduleItemVM(LCScheduleItem model)
        {
            Model = model;
            // The texts are built before subscribing, so bindings read complete strings even if
            // the model never raises Changed.
            UpdateDateAsString();
            UpdateTimeAsString();
            UpdateTimeFinishAsString();
            Model.Changed += ModelChanged;
        }
        #endregion

        #region private Methods

        private void ModelChanged(string propertyName)
        {

            // A start-time change (TimeType or Minutes) also rebuilds the finish text. The
            // RealStartTime and NextStartTime cases notify both properties, whichever one changed,
            // and refresh the real-start text.
            switch (propertyName)
            {
                case "Scenario":
                    NotifyPropertiesChanged("ScenarioName", "Duration", "Scenario");
                    break;
                case "SpecifiedDateTime":
                    UpdateDateAsString();
                    UpdateTimeAsString();
                    break;
                case "SpecifiedDateTimeFinish":
                    UpdateTimeFinishAsString();
                    break;
                case "SpecifiedDateTimes":
                case "SelectedWeekDays":
                    UpdateDateAsString();
                    break;
                case "TimeType":
                case "Minutes":
                    UpdateTimeAsString();
                    UpdateTimeFinishAsString();
                    break;
                case "FinishTimeType":
                case "MinutesFinish":
                    UpdateTimeFinishAsString();
                    break;
                case "IsLooped":
                    NotifyPropertyChanged($"IsLooped");
                    break;
                case "IsFinishEnabled":
                    NotifyPropertyChanged($"IsFinishEnabled");
                    UpdateTimeFinishAsString();
                    break;
                case "RealStartTime":
                case "NextStartTime":
                    NotifyPropertyChanged(nameof(RealStartTime));
                    NotifyPropertyChanged(nameof(NextStartTime));
                    UpdateTimeAsString();
                    break;
                // DimmingLevel needs no text update, but execution still reaches the Changed call
                // below.
                case "DimmingLevel":
                    break;
            }

            Changed?.Invoke();
        }

        #endregion

        #region public Properties

        public DateTime NextStartTime => Model.NextStartTime;

        public DateTime RealStartTime => Model.RealStartTime;

        public StartTimeType TimeType
        {
            get { return Model.TimeType; }
            set
            {
                // The equality check means assigning the current value neither writes the model
                // nor notifies.
                if (Model.TimeType == value) return;
                Model.TimeType = value;
                NotifyPropertyChanged(nameof(TimeType));
                return;
            }
        }

        public FinishTimeType FinishTimeType
        {
            get { return Model.FinishTimeType; }
            set
            {
                if (Model.FinishTimeType == value) return;
                Model.FinishTimeType = value;
                NotifyPropertyChanged(nameof(FinishTimeType));
                return;
            }
        }

        public int DimmingLevel
        {
            get { return Model.DimmingLevel; }
            set
            {
                if (Model.DimmingLevel == value) return;
                Model.DimmingLevel = value;
                NotifyPropertyChanged(nameof(DimmingLevel));
                return;
            }
        }

        private bool _isPlaying;

        /// <summary>
        /// IsPlaying and IsNextForPlay live only on this wrapper, not on the model, and they notify
        /// on every assignment even when the value is unchanged.
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                NotifyPropertyChanged(nameof(IsPlaying));
            }
        }
        public WeekDays SelectedWeekDays
        {
            get { return Model.SelectedWeekDays; }
            set
            {
                Model.SelectedWeekDays = value;
                UpdateDateAsString();
            }
        }
        public List<DateTime> SpecifiedDateTimes
        {
            get { return Model.SpecifiedDateTimes; }
            set
            {
                Model.SpecifiedDateTimes = value;
                UpdateDateAsString();
            }
        }
        private bool _isNextForPlay;

        public bool IsNextForPlay
        {
            get { return _isNextForPlay; }
            set
            {
                _isNextForPlay = value;
                NotifyPropertyChanged(nameof(IsNextForPlay));
            }
        }

        public LCScheduleItem Model { get; set; }

        public Scenario Scenario
        {
            get { return Model.Scenario; }
            set { Model.Scenario = value; }
        }

        /// <summary>
        /// Falls back to a fixed placeholder text while no scenario is assigned.
        /// </summary>
        public string ScenarioName => Scenario != null ? Scenario.ScenarioDispName : "Select scenario";
        public bool IsLooped
        {
            get { return Model.IsLooped; }
            set 
            { 
                Model.IsLooped = value;
                NotifyPropertyChanged(nameof(IsLooped));
            }
        }
        public bool IsFinishEnabled
        {
            get { return Model.IsFinishEnabled; }
            set { Model.IsFinishEnabled = value; }
        }

        private string _datesAsString = string.Empty;
        public string DatesAsString
        {
            get { return _datesAsString; }
            set
            {
                _datesAsString = value;
                NotifyPropertyChanged(nameof(DatesAsString));
            }
        }

        public string TimeAsString { get; set; } = string.Empty;
        public string RealStartTimeAsString { get; set; } = string.Empty;
        public string TimeFinishAsString { get; set; } = string.Empty;

        #endregion

        #region Private Methods

        /// <summary>
        /// Explicit dates take precedence: weekday flags are shown only when SpecifiedDateTimes is
        /// empty.
        /// </summary>
        private void UpdateDateAsString()
        {
            if (Model.SpecifiedDateTimes.Count > 0)
                DatesAsString = CollapseConsecutiveDays(Model.SpecifiedDateTimes);
            else
                DatesAsString = CombineDayType(Model.SelectedWeekDays);
            NotifyPropertyChanged(nameof(DatesAsString));
        }
        private void UpdateTimeAsString()
        {
            // Sunrise and sunset offsets show their sign. Minutes 15 gives the label followed by
            // [+15 min], and Minutes -10 gives [-10 min] because the minus comes from the number
            // itself. A value of 0 gives the bare label, and an unlisted TimeType keeps the
            // previous text.
            TimeAsString =
                Model.TimeType switch
                {
                    StartTimeType.Time => Time.ToString(),
                    StartTimeType.Sunrize => Model.Minutes switch
                    {
                        0 => Resources.Sunrize ?? "",
                        > 0 => $"{Resources.Sunrize} [+{Model.Minutes} {Resources.min}]",
                        < 0 => $"{Resources.Sunrize} [{Model.Minutes} {Resources.min}]",
                    },
                    StartTimeType.Sunset => Model.Minutes switch
                    {
                        0 => Resources.Sunset ?? "",
                        > 0 => $"{Resources.Sunset} [+{Model.Minutes} {Resources.min}]",
                        < 0 => $"{Resources.Sunset} [{Model.Minutes} {Resources.min}]",
                    },
                    _ => TimeAsString,
                };
            
            // DateTime.MaxValue is shown as the Never text and DateTime.MinValue as an empty
            // string. Any other value is formatted as day.month.year with 24-hour time and
            // seconds.
            RealStartTimeAsString = RealStartTime == DateTime.MaxValue ? Resources.Never : RealStartTime == DateTime.MinValue ? string.Empty : RealStartTime.ToString("dd.MM.yyyy HH:mm:ss");
            NotifyPropertyChanged(nameof(TimeAsString));
            NotifyPropertyChanged(nameof(RealStartTimeAsString));
        }
        public void UpdateTimeFinishAsString()
        {
        }
        #endregion

        #region public Methods
        /// <summary>
        /// Collapse list of date to short form as string
        /// </summary>
        /// <param name="dates">Date time list to colapse it</param>
        /// <returns>Short form of list of dates</returns>
        public static string CollapseConsecutiveDays(List<DateTime> dates)
        {
            // Dates are grouped in list order: a gap of more than one whole day starts a new run,
            // and each run prints as its first and last entries. For example, days 1, 2, 3 and 5
            // of a month become two runs, printed as a range from day 1 to day 3 followed by day 5
            // alone.
            if (dates.Count == 0)
                return string.Empty;

            // Создаем список списков для хранения последовательных дат
            List<List<DateTime>> consecutiveSequences = new List<List<DateTime>> { new List<DateTime> { dates[0] } };

            DateTime previousDate = dates[0];

            // Проходим по всем датам
            for (int i = 1; i < dates.Count; i++)
            {
                DateTime currentDate = dates[i];

                // Если разница между текущей и предыдущей датой больше одного дня, создаем новый подсписок
                if ((currentDate - previousDate).Days > 1)
                {
                    consecutiveSequences.Add(new List<DateTime>());
                }

                // Добавляем текущую дату в последний подсписок
                consecutiveSequences.Last().Add(currentDate);

                previousDate = currentDate;
            }

            // Преобразуем списки последовательных дат в строку формата "dd.MM.yy-dd.MM.yy"
            string result = "";

            foreach (var sequence in consecutiveSequences)
            {
                // Если подсписок содержит только одну дату, выводим только эту дату
                if (sequence.Count == 1)
                    result += $" {sequence.First():dd.MM.yy},";
                else
                    result += $" {sequence.First():dd.MM.yy}-{sequence.Last():dd.MM.yy},";
            }

            // Every piece was written as a leading space plus a trailing comma. Trimming spaces
            // and then the final comma leaves the pieces joined by comma and space.
            return result.Trim().TrimEnd(',');

        }

        /// <summary>
        /// Combine day types to string
        /// </summary>
        /// <param name="input">Week day to convert as string</param>
        /// <returns>Returns days as string</returns>
        protected internal static string CombineDayType(WeekDays input)
        {
            // HasFlag is true only when every bit of Everyday is set, and then the single Everyday
            // name replaces the individual days.
            if(input.HasFlag(WeekDays.Everyday)) return $"{Helper.GetEnumFriendlyName(WeekDays.Everyday)} ";

            // Days are appended in Monday-to-Sunday order, each followed by a space except Sunday.
            // If neither Everyday nor any single day matches, the result is an empty string.
            string days = "";
            if (input.HasFlag(WeekDays.Mon)) 
                 days += $"{Helper.GetEnumFriendlyName(WeekDays.Mon)} ";
            if (input.HasFlag(WeekDays.Tue))
                days += $"{Helper.GetEnumFriendlyName(WeekDays.Tue)} ";
            if (input.HasFlag(WeekDays.Wed))
                days += $"{Helper.GetEnumFriendlyName(WeekDays.Wed)} ";
            if (input.HasFlag(WeekDays.Thu))
                days += $"{Helper.GetEnumFriendlyName(WeekDays.Thu)} ";
            if (input.HasFlag(WeekDays.Fri))
                days += $"{Helper.GetEnumFriendlyName(WeekDays.Fri)} ";
            if (input.HasFlag(WeekDays.Sat))
                days += $"{Helper.GetEnumFriendlyName(WeekDays.Sat)} ";
            if (input.HasFlag(WeekDays.Sun))
                days += $"{Helper.GetEnumFriendlyName(WeekDays.Sun)}";
            return days;
        }
        #endregion

        /// <summary>
        /// Setting Time keeps the stored date and replaces only the time of day; TimeFinish does
        /// the same on the finish value.
        /// </summary>
        public TimeSpan Time { get { return Model.SpecifiedDateTime.TimeOfDay; } set { Model.SpecifiedDateTime = Model.SpecifiedDateTime.Date.Add(value); } }
        public TimeSpan TimeFinish { get { return Model.SpecifiedDateTimeFinish.TimeOfDay; } set { Model.SpecifiedDateTimeFinish = Model.SpecifiedDateTimeFinish.Date.Add(value); } }
        /// <summary>
        /// Scenario.TotalTicks is read as milliseconds; without a scenario the duration is zero.
        /// </summary>
        public TimeSpan Duration => Model.Scenario == null ? default : TimeSpan.FromMilliseconds(Model.Scenario.TotalTicks);

        public int Minutes
        {
            get { return Model.Minutes; }
            set { Model.Minutes = value; NotifyPropertyChanged(nameof(Minutes)); }
        }
        public int MinutesFinish
        {
            get { return Model.MinutesFinish; }
            set { Model.MinutesFinish = value; NotifyPropertyChanged(nameof(MinutesFinish)); }
        }

        /// <summary>
        /// Reference equality short-circuits, a null other sorts before this item, and everything
        /// else follows the model's own ordering.
        /// </summary>
        public int CompareTo(ScheduleItemVM other)
        {
            if (this == other) return 0;
            if (other == null) return 1;
            return Model.CompareTo(other.Model);
        }

        /// <summary>
        /// Detaches ModelChanged from the model. After this the wrapper no longer updates its texts
        /// or raises Changed, and the model no longer references it through the handler.
        /// </summary>
        public void Release()
        {
            Model.Changed -= ModelChanged;
        }
    }
}
