/*
 * Backs a schedule-item list with editing, selection, playback of one item's scenario through the
 * shared IScenarioPlayer, and automatic advance to the next item. Items are not added or removed
 * here: EditDate, AddSchedule and RemoveSchedules only raise ScheduleItemAdded or
 * ScheduleItemDeleted with the models, and the subscribers change the data. Setting IsPlay is the
 * single path that starts or stops the player, while the player's own events flow back through
 * OnIsPlayChanged and OnElapsedTicksChanged. Those handlers are attached only while Enabled is
 * false, so auto-advance works only when editing is off.
 */
using DevExpress.Mvvm;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace AlbeDor.ViewModel.Controls.NewSchedulerControls
{
    public class LCScheduleItemsControlVM : Notifier
    {
        /// <summary>
        /// Raised only by the IsPlay setter; when OnIsPlayChanged copies the player's state
        /// straight into _isPlay, this event does not fire.
        /// </summary>
        public event Action<bool> IsPlayChanged;
        public event Action RunStopScheduler;

        /// <summary>
        /// Edits are not applied here; subscribers to these two events receive the models and are
        /// expected to change the underlying schedule.
        /// </summary>
        public event Action<LCScheduleItem> ScheduleItemAdded;
        public event Action<List<LCScheduleItem>> ScheduleItemDeleted;

        private readonly ScheduleManager _scheduleManager;
        private readonly IScenarioPlayer _scenarioPlayer;
        private readonly ScenarioManager _scenarioManager;
        private readonly IInteractionService _interactionService;
        private readonly ApplicationSettings _applicationSettings;

        public RelayCommand EditCommand { get; }
        public RelayCommand NewTaskCommand { get; }
        public Command RemoveTaskCommand { get; }
        public Command ImportFileCommand { get; }
        public Command RunStopSchedulerCommand { get; }

        /// <summary>
        /// Ticks once per second (AutoReset, 1000 ms) while running, and each tick only re-notifies
        /// SystemTime so bindings re-read the clock.
        /// </summary>
        private readonly Timer _timer;

        #region Public Props

        public ObservableCollection<ScheduleItemVM> ScheduleItems
        {
            get => _scheduleItems;
            // Handlers are attached only to items present at assignment time, and the first item
            // becomes the selection and is appended to SelectedScheduleItems. Because the
            // SelectedScheduleItem setter runs here, assigning a new list also stops any running
            // playback.
            set
            {
                _scheduleItems = value;
                foreach (var scheduleItemVm in _scheduleItems)
                    scheduleItemVm.Changed += ScheduleItemVmOnChanged;
                SelectedScheduleItem = _scheduleItems.FirstOrDefault();
                if (SelectedScheduleItem != null)
                {
                    SelectedScheduleItems?.Add(SelectedScheduleItem);
                }

                NotifyPropertyChanged(nameof(ScheduleItems));
            }
        }

        /// <summary>
        /// Computed on every read, so it changes only when someone raises the notification, as the
        /// timer does.
        /// </summary>
        public TimeSpan SystemTime
        { get { return DateTime.Now.TimeOfDay; } }



        public ObservableCollection<ScheduleItemVM> SelectedScheduleItems
        {
            get => _selectedScheduleItems;
            set
            {
                _selectedScheduleItems = value;
                NotifyPropertiesChangedOnUI([nameof(SelectedScheduleItems), nameof(TotalDuration), nameof(IsPlayEnabled)]);
            }
        }
        public ScheduleItemVM SelectedScheduleItem
        {
            get => _selectedScheduleItem;
            // Any selection change, including setting it to null, forces IsPlay to false, so the
            // player stops whenever the user picks another item.
            set
            {
                _selectedScheduleItem = value;
                IsPlay = false;
                RemoveTaskCommand?.OnCanExecuteChanged();
                NotifyPropertiesChanged([nameof(CanPlay), nameof(SelectedScheduleItem), nameof(TotalDuration), nameof(IsPlayEnabled)]);
            }
        }

        public bool CanPlay
        {
            get => _canPlay;
            // Raises only IsPlayEnabled, the derived property that bindings use to enable the play
            // control.
            set
            {
                _canPlay = value;
                NotifyPropertyChanged(nameof(IsPlayEnabled));
            }
        }
        /// <summary>
        /// Keys come from Helper.GetEnumFriendlyName, so two values with the same friendly name
        /// would make the collection initializer throw when the class is first used.
        /// </summary>
        public static Dictionary<string, WeekDays> WeekDays { get; } = new()
            {
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Monday),    Model.Enums.WeekDays.Monday },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Tuesday),   Model.Enums.WeekDays.Tuesday },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Wednesday), Model.Enums.WeekDays.Wednesday },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Thursday),  Model.Enums.WeekDays.Thursday },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Friday),    Model.Enums.WeekDays.Friday },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Saturday),  Model.Enums.WeekDays.Saturday },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Sunday),    Model.Enums.WeekDays.Sunday },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Weekdays),  Model.Enums.WeekDays.Weekdays },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Weekend),   Model.Enums.WeekDays.Weekend },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Always),    Model.Enums.WeekDays.Always },
                { Helper.GetEnumFriendlyName(Model.Enums.WeekDays.Never),     Model.Enums.WeekDays.Never }
            };

        private bool _enabled = true;
        #endregion

        public bool Enabled
        {
            get => _enabled;
            // Playback is stopped first. Turning editing on resets progress and detaches the
            // player handlers. Turning it off clears the selection and attaches them, which
            // enables the auto-advance in OnIsPlayChanged.
            set
            {
                _enabled = value;
                if (IsPlay)
                {
                    IsPlay = false;
                }

                if (_enabled)
                {
                    ElapsedTicks = 0;
                    NoPlayingAndNextForPlay();
                    UnsubscribeFromPlayer();
                }
                else
                {
                    SelectedScheduleItem = null;
                    SelectedScheduleItems.Clear();
                    SubscribeToPlayer();
                }

                ImportFileCommand.OnCanExecuteChanged();
                RemoveTaskCommand.OnCanExecuteChanged();
                NotifyPropertyChanged(nameof(Enabled));
            }
        }

        /// <summary>
        /// The number is 1-based: a playing item at position 2 shows as "3 - "Name" (start time)".
        /// The placeholder is returned when no item plays or when it has no scenario.
        /// </summary>
        public string CurrentScheduleItem
        {
            get
            {
                ScheduleItemVM playingItem;
                playingItem = ScheduleItems.FirstOrDefault(x => x.IsPlaying);
                if(playingItem?.Scenario == null)
                {
                    return "---//---";
                }
                else
                {
                    return $"{ScheduleItems.IndexOf(playingItem) + 1} - \"{playingItem.ScenarioName}\" ({playingItem.Model.RealStartTime})";
                }
            }
        }

        /// <summary>
        /// Same format as CurrentScheduleItem, but it looks for IsNextForPlay and shows
        /// NextStartTime.
        /// </summary>
        public string NextScheduleItem
        {
            get
            {
                ScheduleItemVM nextItem;
                nextItem = ScheduleItems.FirstOrDefault(x => x.IsNextForPlay);
                if (nextItem?.Scenario == null)
                {
                    return "---//---";
                }
                else
                {
                    return $"{ScheduleItems.IndexOf(nextItem) + 1} - \"{nextItem.ScenarioName}\" ({nextItem.Model.NextStartTime})";
                }
            }
        }


        // play
        /// <summary>
        /// Флаг, который определяет, проигрывается ли сейчас выбранный сценарий (Установка этого свойства запускает проигрывание процесса запущенного сценария).
        /// </summary>
        public bool IsPlay
        {
            get { return _isPlay; }
            set
            {
                // Repeated writes of the same value are ignored, so the player is started or
                // stopped only on a real transition. Starting requires a selected item whose
                // Scenario is passed to Initialize before Start.
                if (_isPlay != value)
                {
                    _isPlay = value;
                    IsPlayChanged?.Invoke(_isPlay);

                    if (_isPlay)
                    {
                        // The playing item is remembered separately because OnIsPlayChanged needs
                        // it to find the next item after the selection has been cleared or
                        // changed.
                        _playingScheduleItem = _selectedScheduleItem;
                        _scenarioPlayer.Initialize(_selectedScheduleItem.Scenario);
                        _scenarioPlayer.Start();                        
                    }
                    else
                    {
                        _playingScheduleItem = null;
                        _scenarioPlayer.Stop(true);
                        NoPlayingAndNextForPlay();
                    }

                    // The notification is marshalled onto the UI dispatcher, so this setter can be
                    // reached from a thread other than the UI thread.
                    Application.Current.Dispatcher.Invoke(() => { NotifyPropertyChanged(nameof(IsPlay)); });                    
                }
            }
        }
        private bool _isPlay;

        /// <summary>
        /// False while CanPlay is false or while nothing is selected.
        /// </summary>
        public bool IsPlayEnabled => CanPlay && _selectedScheduleItem != null;

        /// <summary>
        /// Значение прогресса запуска сценария (измеряемое в тиках), записанных в периоде, на шаблоне меню воспроизведения отобажается в виде времени в порядке ЧЧ.ММ.CC.ТТТ. Значения данного свойства находятся в интервале от 0 до <see cref="TotalDuration"/>.
        /// </summary>
        public long ElapsedTicks
        {
            get { return _elapsedTicks; }
            set
            {
                // Writes that keep the same value raise no notification. OnElapsedTicksChanged
                // bypasses this setter and always notifies.
                if (_elapsedTicks != value)
                {                    
                    _elapsedTicks = value;
                    NotifyPropertyChanged("ElapsedTicks");
                }
            }
        }
        private long _elapsedTicks;
        /// <summary>
        /// While playing, the duration comes from the playing item, even if the selection has
        /// moved. Otherwise it comes from the selected item, or 0 when there is none or it has no
        /// scenario.
        /// </summary>
        public long TotalDuration
        {
            get
            {
                if ((_isPlay) && (_playingScheduleItem?.Scenario != null))
                {
                    return _playingScheduleItem.Scenario.TotalTicks;
                }
                else
                {
                    if (_selectedScheduleItem?.Scenario == null)
                        return 0;
                    else
                        return _selectedScheduleItem.Scenario.TotalTicks;                
                }
            }
        }


        public LCScheduleItemsControlVM(ScheduleManager scheduleManager,
                                               ScenarioManager scenarioManager,
                                               IScenarioPlayer scenarioPlayer,
                                               IInteractionService interactionService,
                                               ISettingsService settingsService)
        {
            _scheduleManager = scheduleManager;
            _scenarioPlayer = scenarioPlayer;
            _scenarioManager = scenarioManager;
            _interactionService = interactionService;
            // Assumes the settings service returns an ApplicationSettings for
            // SettingsType.Application; any other type makes this cast throw.
            _applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);

            ScheduleItems = new ObservableCollection<ScheduleItemVM>();
            SelectedScheduleItems = new ObservableCollection<ScheduleItemVM>();

            // Only EditCommand works while Enabled is false. Adding, importing and removing are
            // gated on Enabled, and removal also needs a selected item.
            EditCommand = new RelayCommand(obj => EditDate(obj));
            NewTaskCommand = new RelayCommand(EditDate, _ => Enabled);
            RemoveTaskCommand = new Command(RemoveSchedules, _ => _selectedScheduleItem != null && Enabled);

            ImportFileCommand = new Command(AddScheduleItems, _ => Enabled);
            RunStopSchedulerCommand = new Command(() => { OnRunStopScheduler(); });

            scheduleManager.ObjectsUpdated += ScheduleManager_ObjectsUpdated;
            ScheduleItems = new ObservableCollection<ScheduleItemVM>();

            _timer = new Timer();
            _timer.AutoReset = true;
            _timer.Interval = 1000;
            _timer.Elapsed += (_, _) =>
            {
                NotifyPropertyChanged(nameof(SystemTime));
            };
        }

        public void EditDate(object obj)
        {
            // No edit is possible while the scheduler runs or the schedule is locked in the
            // application settings.
            if (_scheduleManager.IsSchedulerRunning || _applicationSettings.IsScheduleLock) return;

            ScheduleItemVM scheduleItem;
            var addNew = false;
            // A null argument means "create": a fresh item is built, and it is reported to
            // subscribers only if the dialog is confirmed.
            if (obj == null)
            {
                scheduleItem = new ScheduleItemVM(new LCScheduleItem());
                addNew = true;
            }
            else
            {
                scheduleItem = obj as ScheduleItemVM;
            }

            // Existing items are edited in place by the dialog, so for them a confirmed result
            // only re-notifies ScheduleItems.
            var dialogResult = _interactionService.ShowSchedulerDateDialog(scheduleItem);
            if (dialogResult)
            {
                if (addNew)
                    ScheduleItemAdded?.Invoke(scheduleItem.Model);

                NotifyPropertyChanged(nameof(ScheduleItems));
            }
        }

        public void OnRunStopScheduler()
        {
            RunStopScheduler?.Invoke();
        }

        private void ScheduleManager_ObjectsUpdated(object sender, UpdateObjectsEventArgs e)
        {
            
        }

        private void AddScheduleItems()
        {
            // Lists the .lcsked files in the project's schedule folder, leaving out the file
            // currently open. The names are compared without case, so "A.lcsked" and "a.lcsked"
            // count as the same file.
            var scheduleFiles = LCFileManager.GetFilesByExtensions(new DirectoryInfo(LCFileManager.GetScheduleFolderPath(_scheduleManager.GetProjectPath())), [".lcsked"]);
            List<string> files = [];
            var currentFilePath = Path.GetFileName(_scheduleManager.GetCurrentFilePath());
            foreach (var file in scheduleFiles)
            {
                if (!file.Name.Equals(currentFilePath, StringComparison.InvariantCultureIgnoreCase))
                    files.Add(file.Name);
            }

            var importFile = _interactionService.ShowListDialog(files, Resources.Import);
            // A null or empty result means the dialog was cancelled. Only the bare file name, not
            // a full path, is passed on.
            if (!string.IsNullOrEmpty(importFile))
                _scheduleManager.AddScheduleItems(importFile);
        }

        private void AddSchedule()
        {
            // The new item gets a fresh id from the schedule manager and the first known scenario,
            // or null when none exists.
            var scheduleItem = new LCScheduleItem
            {
                Id = _scheduleManager.GetNewCurrentId(),
                Scenario = _scenarioManager.GetPrimitives<Scenario>().FirstOrDefault()
            };

            ScheduleItemAdded?.Invoke(scheduleItem);
        }

        private bool CanRemoveScheduleItems()
        {
            return SelectedScheduleItems != null && SelectedScheduleItems.Any();
        }

        private void RemoveSchedules()
        {
            // Reports the models of every selected item, not only SelectedScheduleItem, and leaves
            // ScheduleItems unchanged.
            var itemsToRemove = SelectedScheduleItems.Select(x => x.Model).ToList();
            ScheduleItemDeleted?.Invoke(itemsToRemove);
        }

        private void ScheduleItemVmOnChanged()
        {
            // Any change reported by an item re-sorts the whole collection, so the item positions
            // used by CurrentScheduleItem and OnIsPlayChanged can shift.
            ScheduleItems.Sort();
        }

        private void OnScheduleItemsRemoved()
        {
            // Handlers are detached and each item released before the list is cleared, so cleared
            // items stop triggering re-sorts.
            foreach (var scheduleItemVm in ScheduleItems)
            {                
                scheduleItemVm.Changed -= ScheduleItemVmOnChanged;
                scheduleItemVm.Release();
            }
            
            ScheduleItems.Clear();
        }
        private void NoPlayingAndNextForPlay()
        {            
        }
        private void OnElapsedTicksChanged(object sender, EventArgs e)
        {
            // Writes the field directly so the player's value is shown even when it has not
            // changed.
            _elapsedTicks = _scenarioPlayer.ElapsedTicks;
            NotifyPropertyChanged("ElapsedTicks");
        }

        private void OnIsPlayChanged(object sender, EventArgs e)
        {
            // The player's state is copied into the field, not the setter, so this does not call
            // Stop or Start again.
            _isPlay = _scenarioPlayer.IsPlay;

            // Auto-advance happens only when an item was playing, the last reported progress is 0,
            // the player has stopped, and editing is off.
            if (_playingScheduleItem != null && ElapsedTicks == 0 && !_isPlay && !Enabled)
            {
                var nextIndex = ScheduleItems.IndexOf(_playingScheduleItem);
                // A looped item with a non-empty scenario replays at the same index. Otherwise the
                // next index is taken: with 3 items and index 2 playing, nextIndex becomes 3.
                if (!_playingScheduleItem.IsLooped || _playingScheduleItem?.Scenario.TotalTicks == 0)
                    nextIndex++;
                // Wraps past the end, so in that example index 3 becomes 0 and the first item
                // plays next.
                if (nextIndex >= ScheduleItems.Count && ScheduleItems.Count > 0)
                    nextIndex = 0;
                if (nextIndex < ScheduleItems.Count)
                {
                    // The selection is replaced before IsPlay is set because the IsPlay setter
                    // starts the player with _selectedScheduleItem. Setting the selection forces
                    // IsPlay to false, which is already false here, so nothing is stopped twice.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        SelectedScheduleItems.Clear();
                        SelectedScheduleItems.Add(ScheduleItems[nextIndex]);
                        SelectedScheduleItem = ScheduleItems[nextIndex];
                        IsPlay = true;
                        return;
                    });
                }
                else
                {
                    // Reached only when ScheduleItems is empty.
                    NoPlayingAndNextForPlay();
                    NotifyPropertyChanged($"{nameof(CurrentScheduleItem)}");
                }
            }
            NotifyPropertyChangedOnUI(nameof(IsPlay));
        }
        private bool _subscribed;
        public void SubscribeToPlayer()
        {
            // The flag keeps repeated calls from attaching the handlers twice, which would process
            // every player event twice.
            if (_subscribed) return;

            _subscribed = true;
            _scenarioPlayer.IsPlayChanged += OnIsPlayChanged;
            _scenarioPlayer.ElapsedTicksChanged += OnElapsedTicksChanged;
        }

        public void UnsubscribeFromPlayer()
        {
            _subscribed = false;
            _scenarioPlayer.IsPlayChanged -= OnIsPlayChanged;
            _scenarioPlayer.ElapsedTicksChanged -= OnElapsedTicksChanged;
        }

        /// <summary>
        /// Set when playback starts and cleared when it stops through the IsPlay setter;
        /// TotalDuration and OnIsPlayChanged read it.
        /// </summary>
        private ScheduleItemVM _playingScheduleItem;

        private ObservableCollection<ScheduleItemVM> _scheduleItems;
        private ScheduleItemVM _selectedScheduleItem;
        private ObservableCollection<ScheduleItemVM> _selectedScheduleItems = [];
        private bool _canPlay = true;
    }
}
