/*
 * Wraps each schedule group from the schedule manager in an LCScheduleGroupVM, keeps one group
 * selected, and fills that group's item list from its selected schedule. Adding and deleting
 * groups, schedules and schedule items is recorded through HistoryCommandBuilder.Current.
 * Reordering groups, moving schedules and deleting schedules change the models directly and then
 * rebuild. MakeVmForControls rebuilds every group view model from ScheduleGroups and then
 * reassigns SelectedGroup; that setter unsubscribes from every group in ListVms before subscribing
 * to the new selection's child view models. The ObjectsUpdated handler reassigns ScheduleGroups on
 * the UI dispatcher, which starts that rebuild. Play state is linked: turning IsPlayEnabled off
 * turns IsPlay off, and IsPlay together with the application's schedule-lock setting decides
 * IsNotLockControl.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using DevExpress.Mvvm.Native;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.NewSchedulerControls;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.Services;
using NLog;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Blocks;

public class ScheduleGroupViewModel : BlockVM
{
    private readonly ScheduleManager _scheduleManager;
    private readonly IScenarioPlayer _scenarioPlayer;
    private readonly ScenarioManager _scenarioManager;
    private readonly IInteractionService _interactionService;
    private readonly ApplicationSettings _applicationSettings;
    private readonly ISettingsService _settingsService;

    /// <summary>
    /// Raised only when IsPlay actually changes, with the new value.
    /// </summary>
    public event Action<bool> IsPlayChanged;
    /// <summary>
    /// Forwards the Changed event of any group view model built by MakeVmForControls.
    /// </summary>
    public event Action GroupChanged;
    /// <summary>
    /// Forwards CurrentItemChanged from the selected group's schedule list only.
    /// </summary>
    public event Action CurrentScheduleChanged;

    public Command NewGroupCommand { get; }
    public Command RemoveGroupCommand { get; }
    public Command UpCommand { get; }
    public RelayCommand EditCurrentGroupCommand { get; }
    public Command DownCommand { get; }

    public ScheduleGroupViewModel(ScheduleManager scheduleManager, ScenarioManager scenarioManager,
        IScenarioPlayer scenarioPlayer, IInteractionService interactionService, ISettingsService settingsService)

    {
        _scheduleManager = scheduleManager;
        _scenarioPlayer = scenarioPlayer;
        _scenarioManager = scenarioManager;
        _interactionService = interactionService;
        scheduleManager.ObjectsUpdated += ScheduleManager_ObjectsUpdated;
        scheduleManager.ScheduleFileChanged += ScheduleManagerOnScheduleFileChanged;
        _settingsService = settingsService;
        // The settings service hands back a general settings object, so the cast fails if the
        // application entry holds another type.
        _applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);

        // The setter rebuilds ListVms and refreshes the Up and Down commands when groups exist,
        // so the groups are assigned only after ListVms and the commands have been created.
        ListVms = new ObservableCollection<LCScheduleGroupVM>();
        // Read once here; later changes to the scenario manager are not picked up by this
        // property.
        Scenarios = _scenarioManager.GetPrimitives<Scenario>();
        NewGroupCommand = new Command(() => { CreateNewGroup(); });
        UpCommand = new Command(OnUpCommand, CanUpCommand);
        DownCommand = new Command(OnDownCommand, CanDownCommand);
        EditCurrentGroupCommand = new RelayCommand(OnEditGroup);
        RemoveGroupCommand = new Command(() => { DeleteSelectedGroup(); });
        // Goes through the ScheduleGroups setter: a non-empty list builds the group view models
        // and selects one, and an empty list leaves ListVms empty with no selection.
        ScheduleGroups = _scheduleManager.GetScheduleGroups().ToObservableCollection();
        _applicationSettings.SettingChanged += _applicationSettings_SettingChanged;
    }

    private void _applicationSettings_SettingChanged(object sender, EventArgs e)
    {
        // The schedule-lock setting is part of IsNotLockControl, so any settings change
        // re-evaluates it.
        NotifyPropertyChanged(nameof(IsNotLockControl));
    }

    /// <summary>
    /// Возможные сценарии выполнения
    /// </summary>

    public IEnumerable<Scenario> Scenarios { get; set; }

    /// <summary>
    /// Выбранная группа расписаний
    /// </summary>
    public LCScheduleGroupVM SelectedGroup
    {
        get => _selectedGroup;
        set
        {
            // Null is ignored, so a binding cannot clear the selection; only the ScheduleGroups
            // setter clears it, by writing the field directly.
            if (value == null) return;

            // Handlers are removed from every group, not only the previous selection, so no group
            // ends up subscribed twice; removing a handler that was never added does nothing.
            foreach (var lcScheduleGroupVm in ListVms)
            {
                lcScheduleGroupVm.GroupSchedulesVM.NewScheduleAddedToGroup -=
                    GroupSchedulesVMNewScheduleVMAddedToGroup;
                lcScheduleGroupVm.GroupSchedulesVM.ScheduleDeletedFromGroup -=
                    GroupSchedulesVMScheduleVMDeletedFromGroup;
                lcScheduleGroupVm.GroupSchedulesVM.SelectedItemChanged -= GroupSchedulesVMSelectedItemChanged;
                lcScheduleGroupVm.GroupSchedulesVM.CurrentItemChanged -= GroupSchedulesVMOnCurrentItemChanged;
                lcScheduleGroupVm.SelectedScheduleListVm.ScheduleItemAdded -= SelectedScheduleListVm_ScheduleItemAdded;
                lcScheduleGroupVm.SelectedScheduleListVm.ScheduleItemDeleted -= SelectedScheduleListVm_ScheduleItemDeleted;
                lcScheduleGroupVm.GroupSchedulesVM.ScheduleMovedInGroup -= GroupSchedulesVM_ScheduleMovedInGroup;
                lcScheduleGroupVm.Model.NameChanged -= OnParamChanged;
                // A group may have no selected schedule yet, in which case there is no name
                // handler to remove.
                if (lcScheduleGroupVm.GroupSchedulesVM.SelectedItem != null)
                {
                    lcScheduleGroupVm.GroupSchedulesVM.SelectedItem.Model.NameChanged -= OnParamChanged;
                }
            }

            _selectedGroup = value;

            // A rename of the group, or later of its selected schedule, rebuilds every group view
            // model through OnParamChanged.
            _selectedGroup.Model.NameChanged += OnParamChanged;

            // Uses the schedule flagged IsSelected, or else the first one, so the group must hold
            // at least one schedule; CreateNewGroup gives each new group one.
            var selectedSchedule = SelectedGroup.GroupSchedulesVM.ListItems.FirstOrDefault(f => f.IsSelected)
                       ?? SelectedGroup.GroupSchedulesVM.ListItems[0];

            SelectedGroup.GroupSchedulesVM.SelectedItem = selectedSchedule;
            SelectedGroup.GroupSchedulesVM.SelectedItem.Model.NameChanged += OnParamChanged;
            SelectedGroup.GroupSchedulesVM.SelectedItem.IsSelected = true;


            // Must follow the SelectedItem assignment, because MakeListScheduleItems reads the
            // selected schedule.
            SelectedGroup.SelectedScheduleListVm.ScheduleItems = MakeListScheduleItems();
            SelectedGroup.GroupSchedulesVM.NewScheduleAddedToGroup += GroupSchedulesVMNewScheduleVMAddedToGroup;
            SelectedGroup.GroupSchedulesVM.ScheduleDeletedFromGroup += GroupSchedulesVMScheduleVMDeletedFromGroup;
            SelectedGroup.GroupSchedulesVM.ScheduleMovedInGroup += GroupSchedulesVM_ScheduleMovedInGroup;
            SelectedGroup.GroupSchedulesVM.SelectedItemChanged += GroupSchedulesVMSelectedItemChanged;
            SelectedGroup.GroupSchedulesVM.CurrentItemChanged += GroupSchedulesVMOnCurrentItemChanged;
            SelectedGroup.SelectedScheduleListVm.ScheduleItemAdded += SelectedScheduleListVm_ScheduleItemAdded;
            SelectedGroup.SelectedScheduleListVm.ScheduleItemDeleted += SelectedScheduleListVm_ScheduleItemDeleted;
            NotifyPropertyChanged(nameof(SelectedGroup));
            // Both commands depend on where the selection sits in ListVms.
            UpCommand.OnCanExecuteChanged();
            DownCommand.OnCanExecuteChanged();
        }
    }

    /// <summary>
    /// Swaps the model entries instead of shifting them: moving index 0 to 2 in [A, B, C] gives [C,
    /// B, A]. Then every group view model is rebuilt.
    /// </summary>
    private void GroupSchedulesVM_ScheduleMovedInGroup(int oldIndex, int newIndex)
    {
        var schedule = SelectedGroup.Model.Schedules[newIndex];
        SelectedGroup.Model.Schedules[newIndex] = SelectedGroup.Model.Schedules[oldIndex];
        SelectedGroup.Model.Schedules[oldIndex] = schedule;
        MakeVmForControls();
    }

    private void GroupSchedulesVMOnCurrentItemChanged()
    {
        CurrentScheduleChanged?.Invoke();
    }

    private void GroupSchedulesVMScheduleVMDeletedFromGroup(LCScheduleVM ob)
    {
        // The model is changed first, so the rebuild no longer shows the removed schedule.
        SelectedGroup.Model.Schedules.Remove(ob.Model);
        MakeVmForControls();
    }

    private void OnParamChanged(object sender, EventArgs e)
    {
        // Handles name changes of the selected group and of its selected schedule by rebuilding
        // everything.
        MakeVmForControls();
    }

    /// <summary>
    /// Список дней недели для расписаний
    /// </summary>
    public static Dictionary<string, WeekDays> WeekDays { get; }
  
    /// <summary>
    /// Таймер системы
    /// </summary>
    public TimeSpan SystemTime
    {
        get => _systemTime;
        set
        {
            _systemTime = value;
            NotifyPropertyChanged(nameof(SystemTime));
        }
    }

    /// <summary>
    /// Формат UTC для выбора смещения по времени
    /// </summary>
    public static string UtcOffset
    {
        get
        {
            // Read again on each get, so it follows the machine's current offset.
            var utcOffset = DateTimeOffset.Now.Offset;
            var symbol = utcOffset < TimeSpan.Zero ? "-" : "+";
            // The hh format drops the sign of a TimeSpan, so it is added by hand: an offset of
            // minus five hours gives "[UTC-05:00]".
            return $"[UTC{symbol}{utcOffset:hh\\:mm}]";
        }
    }

    /// <summary>
    /// Группа расписаний
    /// </summary>
    public ObservableCollection<LCScheduleGroup> ScheduleGroups
    {
        get => _scheduleGroups;
        set
        {
            _scheduleGroups = value;
            // An empty list skips the rebuild and instead clears ListVms and the selection.
            if (_scheduleGroups.Count > 0)
            {
                MakeVmForControls();
            }
            else
            {
                // Runs before _selectedGroup is cleared, because switching IsPlay off through this
                // call reads SelectedGroup.
                IsPlayEnabled = false;
                foreach (var scheduleGroupVM in ListVms)
                {
                    // Handlers are removed before the view models are dropped, so stale groups no
                    // longer raise GroupChanged.
                    scheduleGroupVM.Changed -= GroupVMOnChanged;
                }
                ListVms.Clear();
                _selectedGroup = null;
                NotifyPropertyChanged(nameof(SelectedGroup));
                UpCommand.OnCanExecuteChanged();
                DownCommand.OnCanExecuteChanged();
            }
            NotifyPropertyChanged(nameof(ScheduleGroups));
        }
    }

    /// <summary>
    /// Список вью моделей для кнопок и содержимого групп
    /// </summary>
    public ObservableCollection<LCScheduleGroupVM> ListVms
    {
        get => _listVms;
        set
        {
            _listVms = value;
            NotifyPropertyChanged(nameof(ListVms));
        }
    }

    /// <summary>
    /// Имя файла сцены
    /// </summary>
    public string FileName => Path.GetFileName(_scheduleManager.GetCurrentFilePath());

    /// <summary>
    /// Общая длительность сценариев расписаний
    /// </summary>
    public long TotalDuration
    {
        get
        {
            // While playing, the length comes from the playing item; otherwise from the selected
            // item, and 0 when that item has no scenario.
            if (IsPlay)
                if (_playingScheduleItem?.Scenario != null)
                    return _playingScheduleItem.Scenario.TotalTicks;
            return _selectedScheduleItem?.Scenario == null ? 0 : _selectedScheduleItem.Scenario.TotalTicks;
        }
    }

    /// <summary>
    /// Выполняется ли какой-то сценарий
    /// Использовать публичные методы
    /// </summary>
    public bool IsPlay
    {
        get => _isPlay;
        set
        {
            // Only real changes act. The setter dereferences SelectedGroup, so a group must be
            // selected whenever the value changes.
            if (_isPlay != value)
            {
                _isPlay = value;
                // The selected list's own play flag is reset on both start and stop.
                SelectedGroup.SelectedScheduleListVm.IsPlay = false;
                IsPlayChanged?.Invoke(_isPlay);
                NotifyPropertyChanged(nameof(IsPlay));
                NotifyPropertyChanged(nameof(IsNotLockControl));
            }
        }
    }

    /// <summary>
    /// Разрешен ли выбор сценариев в списке сценариев
    /// </summary>
    public bool IsNotLockControl => !IsPlay && !(bool)_applicationSettings.IsScheduleLock;

    /// <summary>
    /// доступность кнопки "play" на головной панели
    /// </summary>
    public bool IsPlayEnabled
    {
        get => _isPlayEnabled;
        set
        {
            if (_isPlayEnabled != value)
            {
                _isPlayEnabled = value;
                // Disabling playback also stops it, which raises IsPlayChanged if it was playing.
                if (!value) IsPlay = false;
                NotifyPropertyChanged(nameof(IsPlayEnabled));
            }
        }
    }

    /// <summary>
    /// Активность панелей управления (заблокированы при загрузке расписания с контроллера)
    /// </summary>
    public bool Enabled
    {
        get => _enabled;
        set
        {
            _enabled = value;
            NotifyPropertyChanged(nameof(Enabled));
        }
    }

    public long ElapsedTicks
    {
        get => _elapsedTicks;
        set
        {
            // Notifies only on a change, so repeated equal timer values cause no UI updates.
            if (_elapsedTicks != value )
            {
                _elapsedTicks = value;
                NotifyPropertyChanged(nameof(ElapsedTicks));
            }
        }
    }
    private void OnEditGroup(object obj)
    {
        // The command parameter must be a group view model; anything else, including null, is
        // ignored.
        if (obj is not LCScheduleGroupVM groupVm) return;

        var vm = new SchedulerGroupEditWindowVM(groupVm);

        _interactionService.ShowDialog(vm);
    }

    private void GroupSchedulesVMNewScheduleVMAddedToGroup(LCScheduleVM obj)
    {
        // Finds the model group by the selected group's Id; First throws if no group has that Id.
        var group = ScheduleGroups.First(f => f.Id == SelectedGroup.Id);
        // The parent Id is set before the add is recorded, so the recorded schedule already points
        // to its group.
        obj.Model.SaveParentId = group.Id;
        HistoryCommandBuilder.Current.AddScheduleToGroup(group, obj.Model);
    }

    /// <summary>
    /// создает список групп вью моделей из списка групп
    /// </summary>
    private void MakeVmForControls()
    {
        // Every rebuild creates new view model instances, so the SelectedGroup assignment at the
        // end subscribes to those new instances.
        if (ListVms.Count > 0)
        {
            foreach (var scheduleGroupVM in ListVms)
            {
                scheduleGroupVM.Changed -= GroupVMOnChanged;
            }
            ListVms.Clear();
        }

        foreach (var group in ScheduleGroups)
        {
            var vm = new LCScheduleGroupVM(_scheduleManager, _scenarioManager, group, _scenarioPlayer,
                _interactionService, _settingsService);
            // One schedule view model per model schedule, in model order.
            vm.GroupSchedulesVM.ListItems = MakeListOfLCScheduleForGroup(vm);
            vm.Changed += GroupVMOnChanged;

            ListVms.Add(vm);
        }

        // Picks the first group marked IsCurrent, else the first group; ListVms[0] needs at least
        // one group, which the ScheduleGroups setter checks before calling here.
        SelectedGroup = ListVms.Any(f => f.IsCurrent) ? ListVms.First(f => f.IsCurrent) :  ListVms[0];
        IsPlayEnabled = ListVms.Count != 0;
    }

    private void GroupVMOnChanged(object sender, EventArgs eventArgs)
    {
        if ((LCScheduleGroupVM)sender != null)
        {
            GroupChanged?.Invoke();
        }
    }

    private void SelectedScheduleListVm_ScheduleItemDeleted(List<LCScheduleItem> obj)
    {
        var groupModel = SelectedGroup.Model;
        // The items are recorded as deleted from the group's currently selected schedule.
        var scheduleModel = SelectedGroup.GroupSchedulesVM.SelectedItem.Model;
        HistoryCommandBuilder.Current.DeleteScheduledTasks(groupModel, scheduleModel, obj);
    }

    private void SelectedScheduleListVm_ScheduleItemAdded(LCScheduleItem obj)
    {
        var groupModel = SelectedGroup.Model;
        var scheduleModel = SelectedGroup.GroupSchedulesVM.SelectedItem.Model;
        // The item's parent Id is set to the selected schedule's Id before the add is recorded.
        obj.SaveParentId = scheduleModel.Id;
        HistoryCommandBuilder.Current.AddScheduleItem(groupModel, scheduleModel, obj);
    }

    /// <summary>
    /// При смене итема, обновить список сценариев
    /// </summary>
    private void GroupSchedulesVMSelectedItemChanged(LCScheduleVM obj)
    {
        // Only the selected group is subscribed, so only its item list is rebuilt.
        SelectedGroup.SelectedScheduleListVm.ScheduleItems = MakeListScheduleItems();
    }

    /// <summary>
    /// Создать список LCSchedule для отображения в группе
    /// </summary>
    private static List<LCScheduleVM> MakeListOfLCScheduleForGroup(LCScheduleGroupVM group)
    {
        var result = new List<LCScheduleVM>();
        foreach (var lcSchedule in @group.Model.Schedules)
        {
            var item = new LCScheduleVM(lcSchedule);

            result.Add(item);
        }

        return result;
    }

    /// <summary>
    /// Меняет выбранный список сценариев расписаний в соответствии со списком сценариев в выделенном расписании
    /// </summary>
    private ObservableCollection<ScheduleItemVM> MakeListScheduleItems()
    {
        var result = new ObservableCollection<ScheduleItemVM>();

        // Each model item gets one new view model, in model order.
        foreach (var item in SelectedGroup.GroupSchedulesVM.SelectedItem.Model.ScheduleItems)
        {
            result.Add(new ScheduleItemVM(item));
        }

        // The selected schedule's current and next text is refreshed each time the list is
        // rebuilt.
        SelectedGroup.GroupSchedulesVM.SelectedItem.UpdateCurrentNextText();
        return result;
    }

    /// <summary>
    /// Удаление выбранной группы расписаний
    /// </summary>
    private void DeleteSelectedGroup()
    {
        // Nothing happens without a selection or when the user does not confirm with OK.
        if (SelectedGroup == null) return;
        if (_interactionService.ShowMessageBox(
                Resources.Cmd_RemoveScheduleGroupConfirm,
                Resources.ApplicationName,
                MessageWindowButtons.OKCancel,
                MessageWindowIcons.Question) == MessageWindowResult.OK)
        {
            var modelDel = SelectedGroup;

            // ListVms is not changed here; this class rebuilds it in its ObjectsUpdated handler.
            HistoryCommandBuilder.Current.DeleteScheduleGroup(modelDel.Model);
        }
    }

    /// <summary>
    /// обновление списка групп по итогам команд отмены/повтора
    /// </summary>
    private void ScheduleManager_ObjectsUpdated(object sender, UpdateObjectsEventArgs e)
    {
        // Invoke runs the reassignment on the UI thread and waits for it, since the rebuild
        // changes collections bound to the view.
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            ScheduleGroups = _scheduleManager.GetScheduleGroups().ToObservableCollection();
        });
    }

    private void ScheduleManagerOnScheduleFileChanged()
    {
        NotifyPropertyChangedOnUI(nameof(FileName));
    }

    private void CreateNewGroup()
    {
        // A cancelled or empty name aborts without creating anything.
        var name = _interactionService.ShowRenameDialog(string.Empty, Resources.Cmd_Group);

        if (string.IsNullOrEmpty(name))
            return;

        var scheduleGroup = new LCScheduleGroup(0, 0, name, 100, 0, true, "");
        // The new index is one past the highest existing index, or 1 when there are none: indexes
        // 0, 1 and 4 give 5.
        var index = ScheduleGroups.Count == 0 ? 0 : ScheduleGroups.Max(m => m.Index);
        index++;
        scheduleGroup.Index = index;
        scheduleGroup.Id = _scheduleManager.GetNewCurrentId();
        scheduleGroup.SaveParentId = index; //байндинг на контрол в расписании

        // Every new group gets one empty schedule, which the SelectedGroup setter relies on when
        // it falls back to the first schedule.
        scheduleGroup.Schedules.Add(new LCSchedule(
            _scheduleManager.GetNewCurrentId(), scheduleGroup.ParentId, "Schedule 1", 0, true)
        { ScheduleItems = new List<LCScheduleItem>() });
        scheduleGroup.Schedules[0].SaveParentId = scheduleGroup.Id;

        // IsCurrent is cleared on every existing group before the new group is recorded.
        foreach (var lcScheduleGroup in ScheduleGroups)
        {
            lcScheduleGroup.IsCurrent = false;
        }
        HistoryCommandBuilder.Current.AddScheduleGroup(scheduleGroup);
    }

    private void OnUpCommand()
    {
        var model = SelectedGroup.Model;
        // The position in ScheduleGroups matches the position in ListVms, because
        // MakeVmForControls builds ListVms in ScheduleGroups order.
        int index = ScheduleGroups.IndexOf(model);
        index--;
        if (index < 0) return;
        SelectedGroup.Index = index;
        ScheduleGroups.Remove(model);
        ScheduleGroups.Insert(index, model);
        // After the move, every group's Index is renumbered from 0: moving the group at 2 up puts
        // it at 1, and indexes run 0, 1, 2 again.
        for (int i = 0; i < ScheduleGroups.Count; i++)
        {
            ScheduleGroups[i].Index = i;
        }
        MakeVmForControls();
    }

    private bool CanUpCommand(object sender)
    {
        // Enabled only when a group is selected and it is not first.
        return SelectedGroup != null && ListVms.IndexOf(SelectedGroup) > 0;
    }

    private void OnDownCommand()
    {
        var model = SelectedGroup.Model;
        int index = ScheduleGroups.IndexOf(model);
        index++;
        // The last group cannot move down: with three groups, the one at 1 moves to 2, and the one
        // at 2 returns here.
        if (index > ScheduleGroups.Count - 1) return;
        SelectedGroup.Index = index;
        ScheduleGroups.Remove(model);
        ScheduleGroups.Insert(index, model);
        for (int i = 0; i < ScheduleGroups.Count; i++)
        {
            ScheduleGroups[i].Index = i;
        }
        MakeVmForControls();
    }

    private bool CanDownCommand(object sender)
    {
        // Enabled only when a group is selected and it is not last.
        return SelectedGroup != null && ListVms.IndexOf(SelectedGroup) < ListVms.Count - 1;
    }

    private System.TimeSpan _systemTime;
    private ScheduleItemVM _playingScheduleItem;
    private ObservableCollection<LCScheduleGroup> _scheduleGroups;
    private ObservableCollection<ScheduleItemVM> _selectedScheduleItems;
    private ScheduleItemVM _selectedScheduleItem;
    private LCScheduleGroupVM _selectedGroup;
    private bool _isPlayEnabled;
    /// <summary>
    /// Starts true so the control panels are active until something sets Enabled to false.
    /// </summary>
    private bool _enabled = true;
    private ObservableCollection<LCScheduleGroupVM> _listVms;
    private bool _isPlay;
    private long _elapsedTicks;
    private bool _subscribed;
}
