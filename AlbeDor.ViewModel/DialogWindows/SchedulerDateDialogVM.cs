/*
 * Backs a dialog that edits one schedule entry. It copies the entry's start and finish timing,
 * dimming level, repeat flag and day selection from a ScheduleItemVM into bindable properties, and
 * lists the project's scenarios. Days are chosen in one of two exclusive modes: weekday flags, or
 * a collection of specific dates. The setters keep the modes exclusive by cascading: checking a
 * weekday drops the dates, assigning dates unchecks every weekday, and EveryDayCheck drives all
 * seven day checks. DatesAsString is rebuilt from whichever mode is active and, with a selected
 * scenario, decides IsOkEnabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Services;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Enums;
using AlbeDor.Global;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class SchedulerDateDialogVM : BaseDialogViewModel
    {
        private ScheduleItemVM _scheduleItem;
        private bool _isScenarioSelected;
        private int _dimmingLevel;
        private StartTimeType _timeType;
        private FinishTimeType _finishTimeType;
        private ObservableCollection<DateTime> _selectedDates;
        private string _datesAsString;
        private bool _repeat;
        private int _minutes;
        private int _finishMinutes;
        private bool _moncheck;
        private bool _tuecheck;
        private bool _wedcheck;
        private bool _thucheck;
        private bool _fricheck;
        private bool _satcheck;
        private bool _suncheck;
        private bool _everycheck;
        private bool _isFinish;
        private DateTime _time;
        private DateTime _finishTime;
        /// <summary>
        /// Combined day flags; set back to NONE whenever a new SelectedDates collection is
        /// assigned.
        /// </summary>
        private WeekDays _selectedWeekDays;

        public SchedulerDateDialogVM(ScheduleItemVM param, ProjectInfo projectInfo, ScenarioManager scenarioManager)
        {
            SchedulerItem = param;
            IsScenarioSelected = SchedulerItem.Scenario != null;
            // Keeps IsScenarioSelected, and with it IsOkEnabled, in step when the item's scenario
            // changes while the dialog is open.
            SchedulerItem.Changed += SchedulerItem_Changed;

            // Must exist before SelectedWeekDays is set below, because that setter clears
            // SelectedDates for any value other than NONE.
            _selectedDates = new ObservableCollection<DateTime>();
            SelectedWeekDays = param.Model.SelectedWeekDays;
            if (SelectedWeekDays == WeekDays.NONE)
            {
                // Going through the setter unchecks all days and builds DatesAsString from the
                // dates.
                SelectedDates = new ObservableCollection<DateTime>(param.SpecifiedDateTimes);
            }
            else if (SelectedWeekDays.HasFlag(WeekDays.ALL))
            {
                // The EveryDayCheck setter cascades into all seven day checks and then sets
                // SelectedWeekDays to ALL.
                EveryDayCheck = true;
            }
            else
            {
                // A true check ORs in a flag that is already present, so SelectedWeekDays does not
                // change. A false check clears a bit that is already clear and also unchecks
                // EveryDayCheck.
                SatCheck = SelectedWeekDays.HasFlag(WeekDays.SAT);
                SunCheck = SelectedWeekDays.HasFlag(WeekDays.SUN);
                MonCheck = SelectedWeekDays.HasFlag(WeekDays.MON);
                TueCheck = SelectedWeekDays.HasFlag(WeekDays.TUE);
                WedCheck = SelectedWeekDays.HasFlag(WeekDays.WED);
                ThuCheck = SelectedWeekDays.HasFlag(WeekDays.THU);
                FriCheck = SelectedWeekDays.HasFlag(WeekDays.FRI);
            }
            Repeat = param.IsLooped;
            // DateTime(long) copies only the ticks, so the copy's Kind is Unspecified whatever the
            // source's Kind was.
            Time = new DateTime(param.Time.Ticks);
            Minutes = param.Minutes;
            TimeType = param.TimeType;
            Coordinates = projectInfo.ObjectCoordinates;

            FinishMinutes = param.MinutesFinish;
            IsFinish = param.IsFinishEnabled;
            FinishTime = new DateTime(param.TimeFinish.Ticks);
            FinishTimeType = param.FinishTimeType;
            DimmingLevel = param.DimmingLevel;
            Scenarios = scenarioManager.GetPrimitives<Scenario>();
        }

        private void SchedulerItem_Changed()
        {
            IsScenarioSelected = SchedulerItem.Scenario != null;
        }

        public IEnumerable<Scenario> Scenarios { get; private set; }

        public ScheduleItemVM SchedulerItem
        {
            get => this._scheduleItem;
            set
            {
                this._scheduleItem = value;
                NotifyPropertyChanged("SchedulerItem");
            }
        }

        public bool IsScenarioSelected
        {
            get => _isScenarioSelected;
            set
            {
                this._isScenarioSelected = value;
                NotifyPropertyChanged("IsScenarioSelected");
                NotifyPropertyChanged("IsOkEnabled");
            }
        }
        /// <summary>
        /// Has no setter of its own, so the IsScenarioSelected and DatesAsString setters raise its
        /// change notice. It is false while no dates or days are chosen.
        /// </summary>
        public bool IsOkEnabled => IsScenarioSelected && !string.IsNullOrEmpty(DatesAsString);

        public int DimmingLevel
        {
            get => _dimmingLevel;
            set
            {
                _dimmingLevel = value;
                NotifyPropertyChanged("DimmingLevel");
            }
        }

        public string Coordinates { get; }

        public StartTimeType TimeType
        {
            get => _timeType;
            private set
            {
                // The equality guard is what lets the boolean views below assign the current value
                // as a no-op.
                if (_timeType == value)
                    return;

                _timeType = value;
                NotifyPropertyChanged("TimeType");
                NotifyPropertyChanged("IsTime");
                NotifyPropertyChanged("IsAstronomic");
                NotifyPropertyChanged("IsSunSet");
                NotifyPropertyChanged("IsSunRise");

            }
        }

        public FinishTimeType FinishTimeType
        {
            get => _finishTimeType;
            private set
            {
                if (_finishTimeType == value)
                    return;

                _finishTimeType = value;
                NotifyPropertyChanged("FinishTimeType");
                NotifyPropertyChanged("IsTimeFinish");
                NotifyPropertyChanged("IsAstronomicFinish");
                NotifyPropertyChanged("IsSunSetFinish");
                NotifyPropertyChanged("IsSunRiseFinish");

            }
        }

        /// <summary>
        /// Radio-style view of TimeType. Setting true selects Time. Setting false assigns the
        /// current type back, which the guard drops, so unchecking one option never changes the
        /// type and the newly checked option decides.
        /// </summary>
        public bool IsTime
        {
            get
            {
                return TimeType == StartTimeType.Time;
            }
            set
            {
                TimeType = value ? StartTimeType.Time : TimeType;
            }
        }

        public bool IsAstronomic
        {
            get
            {
                return TimeType switch
                {
                    StartTimeType.Sunset or StartTimeType.Sunrize => true,
                    _ => false
                };
            }
            set
            {
                // Checking the astronomic group picks Sunrize as the default astronomic type.
                TimeType = value ? StartTimeType.Sunrize : TimeType;
            }
        }

        public bool IsSunSet
        {
            get
            {
                return TimeType == StartTimeType.Sunset;
            }
            set
            {
                TimeType = value ? StartTimeType.Sunset : TimeType;
            }
        }

        public bool IsSunRise
        {
            get
            {
                return TimeType switch
                {
                    StartTimeType.Time or StartTimeType.Sunrize => true,
                    _ => false
                };
            }
            set
            {
                TimeType = value ? StartTimeType.Sunrize : TimeType;
            }
        }

        public bool IsTimeFinish
        {
            get
            {
                return FinishTimeType == FinishTimeType.Time;
            }
            set
            {
                // Same radio pattern as IsTime, applied to FinishTimeType.
                FinishTimeType = value ? FinishTimeType.Time : FinishTimeType;
            }
        }

        public bool IsAstronomicFinish
        {
            get
            {
                return FinishTimeType switch
                {
                    FinishTimeType.Sunset or FinishTimeType.Sunrize => true,
                    _ => false
                };
            }
            set
            {
                // Checking the astronomic finish group picks Sunrize as the default.
                FinishTimeType = value ? FinishTimeType.Sunrize : FinishTimeType;
            }
        }

        public bool IsSunSetFinish
        {
            get
            {
                return FinishTimeType == FinishTimeType.Sunset;
            }
            set
            {
                FinishTimeType = value ? FinishTimeType.Sunset : FinishTimeType;
            }
        }

        public bool IsSunRiseFinish
        {
            get
            {
                return FinishTimeType switch
                {
                    FinishTimeType.Time or FinishTimeType.Sunrize => true,
                    _ => false
                };
            }
            set
            {
                FinishTimeType = value ? FinishTimeType.Sunrize : FinishTimeType;
            }
        }

        /// <summary>
        /// Display text for the current day selection. Its setter also raises IsOkEnabled, because
        /// that property depends on this string being non-empty.
        /// </summary>
        public string DatesAsString
        {
            get => _datesAsString;
            private set
            {
                _datesAsString = value;
                NotifyPropertyChanged("DatesAsString");
                NotifyPropertyChanged("IsOkEnabled");
            }
        }

        public WeekDays SelectedWeekDays
        {
            get => _selectedWeekDays;
            private set
            {
                if (_selectedWeekDays == value)
                    return;

                _selectedWeekDays = value;
                // Switching into weekday mode empties the current date collection in place. NONE
                // leaves the dates alone, because the SelectedDates setter sets NONE just before
                // it stores a new collection.
                if (_selectedWeekDays != WeekDays.NONE)
                    SelectedDates.Clear();
                // Rebuilt only when the flags actually change, because of the guard above.
                DatesAsString = ScheduleItemVM.CombineDayType(_selectedWeekDays);

            }
        }

        public ObservableCollection<DateTime> SelectedDates
        {
            get => _selectedDates;
            set
            {
                // The comparison is by reference, so assigning a different collection with the
                // same dates still resets the day checks.
                if (_selectedDates == value) return;
                // The days are unchecked before the new collection is stored. The cascade sets
                // SelectedWeekDays to NONE, and the line below then rebuilds DatesAsString from
                // the dates.
                DeselectAllDays();
                SelectedWeekDays = WeekDays.NONE;
                _selectedDates = value;
                DatesAsString = ScheduleItemVM.CollapseConsecutiveDays(_selectedDates.ToList());
                NotifyPropertyChanged("SelectedDates");
            }
        }

        /// <summary>
        /// Setting EveryDayCheck to false sets each day check to false, which clears each bit in
        /// turn.
        /// </summary>
        private void DeselectAllDays()
        {
            EveryDayCheck = false;
        }

        /// <summary>
        /// Writes the field directly rather than using the EveryDayCheck setter. Unchecking one day
        /// therefore does not cascade into unchecking all the others.
        /// </summary>
        private void DeselectEveryDays()
        {
            _everycheck = false;
            NotifyPropertyChanged("EveryDayCheck");
        }

        /// <summary>
        /// Swaps in a new empty collection without going through the SelectedDates setter, so the
        /// weekday flags are not reset. DatesAsString is rebuilt afterwards by the SelectedWeekDays
        /// setter, and only if the flags change.
        /// </summary>
        private void DeselectDates()
        {
            _selectedDates = new ObservableCollection<DateTime>();
            NotifyPropertyChanged("SelectedDates");
        }

        public bool Repeat
        {
            get => _repeat;
            set
            {
                _repeat = value;
                NotifyPropertyChanged("Repeat");
            }
        }

        public int Minutes
        {
            get => _minutes;
            set
            {
                _minutes = value;
                NotifyPropertyChanged("Minutes");
            }
        }

        public int FinishMinutes
        {
            get => _finishMinutes;
            set
            {
                _finishMinutes = value;
                NotifyPropertyChanged("FinishMinutes");
            }
        }

        public bool MonCheck
        {
            get => _moncheck;
            set
            {
                _moncheck = value;

                // Example: with two dates chosen and no days checked, checking Monday empties the
                // dates, SelectedWeekDays goes from NONE to MON, and DatesAsString becomes
                // CombineDayType(MON).
                if (value)
                {
                    DeselectDates();
                    SelectedWeekDays |= WeekDays.MON; //Включить день				
                }
                else
                {
                    // Unchecking any single day also clears the "every day" check, but leaves the
                    // other days as they were.
                    SelectedWeekDays &= ~WeekDays.MON; //Выключить день
                    DeselectEveryDays();
                }

                NotifyPropertyChanged("MonCheck");
            }
        }

        public bool TueCheck
        {
            get => _tuecheck;
            set
            {
                _tuecheck = value;
                if (value)
                {
                    DeselectDates();
                    SelectedWeekDays |= WeekDays.TUE; //Включить день				
                }
                else
                {
                    SelectedWeekDays &= ~WeekDays.TUE; //Выключить день
                    DeselectEveryDays();
                }

                NotifyPropertyChanged("TueCheck");
            }
        }

        public bool WedCheck
        {
            get => _wedcheck;
            set
            {
                _wedcheck = value;
                if (value)
                {
                    DeselectDates();
                    SelectedWeekDays |= WeekDays.WED; //Включить день				
                }
                else
                {
                    SelectedWeekDays &= ~WeekDays.WED; //Выключить день
                    DeselectEveryDays();
                }

                NotifyPropertyChanged("WedCheck");
            }
        }

        public bool ThuCheck
        {
            get => _thucheck;
            set
            {
                _thucheck = value;
                if (value)
                {
                    DeselectDates();
                    SelectedWeekDays |= WeekDays.THU; //Включить день				
                }
                else
                {
                    SelectedWeekDays &= ~WeekDays.THU; //Выключить день
                    DeselectEveryDays();
                }

                NotifyPropertyChanged("ThuCheck");
            }
        }

        public bool FriCheck
        {
            get => _fricheck;
            set
            {
                _fricheck = value;
                if (value)
                {
                    DeselectDates();
                    SelectedWeekDays |= WeekDays.FRI; //Включить день				
                }
                else
                {
                    SelectedWeekDays &= ~WeekDays.FRI; //Выключить день
                    DeselectEveryDays();
                }

                NotifyPropertyChanged("FriCheck");
            }
        }

        public bool SatCheck
        {
            get => _satcheck;
            set
            {
                _satcheck = value;
                if (value)
                {
                    DeselectDates();
                    SelectedWeekDays |= WeekDays.SAT; //Включить день				
                }
                else
                {
                    SelectedWeekDays &= ~WeekDays.SAT; //Выключить день
                    DeselectEveryDays();
                }

                NotifyPropertyChanged("SatCheck");
            }
        }

        public bool SunCheck
        {
            get => _suncheck;
            set
            {
                _suncheck = value;
                if (value)
                {
                    DeselectDates();
                    SelectedWeekDays |= WeekDays.SUN; //Включить день				
                }
                else
                {
                    SelectedWeekDays &= ~WeekDays.SUN; //Выключить день
                    DeselectEveryDays();
                }

                NotifyPropertyChanged("SunCheck");
            }
        }

        public bool EveryDayCheck
        {
            get => _everycheck;
            set
            {
                _everycheck = value;
                // Each day setter runs its own cascade first: it replaces the dates or clears its
                // bit. SelectedWeekDays is then forced to ALL or NONE afterwards, whatever bits
                // the cascade left.
                MonCheck = value;
                TueCheck = value;
                WedCheck = value;
                ThuCheck = value;
                FriCheck = value;
                SatCheck = value;
                SunCheck = value;
                SelectedWeekDays = value ? WeekDays.ALL : WeekDays.NONE; //Включить все дни					
                NotifyPropertyChanged("EveryDayCheck");
            }
        }

        public bool IsFinish
        {
            get => this._isFinish;
            set
            {
                this._isFinish = value;
                NotifyPropertyChanged("IsFinish");

                // Turning the finish time on forces Repeat on. Turning it off leaves Repeat
                // unchanged.
                if (value)
                {
                    Repeat = true;
                    NotifyPropertyChanged("Repeat");
                }
            }
        }

        public DateTime Time
        {
            get => this._time;

            set
            {
                this._time = value;
                NotifyPropertyChanged("Time");
            }
        }

        public DateTime FinishTime
        {
            get => this._finishTime;

            set
            {
                this._finishTime = value;
                NotifyPropertyChanged("FinishTime");
            }
        }

    }
}
