/*
 * Presents one LCScheduleGroup to the UI, reading and writing most properties straight through to
 * the model. DimmingLevel, IsCurrent, Description and IsEnabled ignore unchanged values, then
 * raise Changed before the property notification, while LcScheduleGroupName and Index only notify.
 * The constructor stores the services, builds the rename command and creates two child view models
 * from the same managers and services. Renaming goes through a dialog whose callback writes back
 * through these setters. UpdateCurrentNextItems marks the child list's items from the schedule the
 * model flags as current.
 */
using AlbeDor.ViewModel.Blocks;
using System.Collections.ObjectModel;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.Services;
namespace AlbeDor.ViewModel.Controls.NewSchedulerControls;

public class LCScheduleGroupVM : Notifier
{
    private LCScheduleGroup _model;
    private readonly IInteractionService _interactionService;
    private readonly ScheduleManager _scheduleManager;
    private readonly IScenarioPlayer _scenarioPlayer;
    private readonly ScenarioManager _scenarioManager;
    private bool _isPlay;
    private long _elapsedTicks;
    private bool _subscribed;
    private bool _isCurrent;
    private LCSchedulerListControlVM _groupSchedulesVM;
    private LCScheduleItemsControlVM _scheduleListVm;

    public event EventHandler Changed;

    public Command RenameCommand { get; }
    
    public LCScheduleGroup Model
    {
        get => _model;
        set
        {
            _model = value;
            NotifyPropertyChanged(nameof(Model));
        }
    }
    
    private bool _enabled = true;
    public ObservableCollection<ScheduleItemVM> Schedules { get; set; } = [];

    public LCScheduleGroupVM(ScheduleManager scheduleManager, ScenarioManager scenarioManager,
        LCScheduleGroup lcGroup, IScenarioPlayer scenarioPlayer,
        IInteractionService interactionService, ISettingsService settingsService)
    {
        _scheduleManager = scheduleManager;
        _scenarioPlayer = scenarioPlayer;
        _scenarioManager = scenarioManager;
        _interactionService = interactionService;
        RenameCommand = new Command(OnRenameCmd);

        // Assigned before anything reads a property, because every property getter here
        // dereferences Model; a null group makes the first read throw.
        Model = lcGroup;

        GroupSchedulesVM = new LCSchedulerListControlVM(_scheduleManager,_interactionService,settingsService);

        SelectedScheduleListVm = new LCScheduleItemsControlVM(_scheduleManager, _scenarioManager, _scenarioPlayer, _interactionService, settingsService);
    }

    public void OnRenameCmd()
    {
        var vm = new SchedulerGroupEditWindowVM(this);
        // The callback copies Name and Description from the dialog through the setters, so a
        // changed Description also raises Changed while the name change only notifies.
        _interactionService.ShowDialog(vm, () =>
        {
            LcScheduleGroupName = vm.Name;
            Description = vm.Description;
        });
    }

    public LCSchedulerListControlVM GroupSchedulesVM
    {
        get => _groupSchedulesVM;
        init
        {
            _groupSchedulesVM = value;
            NotifyPropertyChanged(nameof(GroupSchedulesVM));
        }
    }

    public LCScheduleItemsControlVM SelectedScheduleListVm
    {
        get => _scheduleListVm;
        set
        {
            _scheduleListVm = value;
            NotifyPropertyChanged(nameof(SelectedScheduleListVm));
        }
    }

    public int Id => Model.Id;

    #region Prop

    public string LcScheduleGroupName
    {
        get => Model.Name;
        set
        {
            Model.Name = value;
            NotifyPropertyChanged(nameof(LcScheduleGroupName));
        }
    }

    public int DimmingLevel
    {
        get => Model.DimmingLevel;
        set
        {
            // Equal values return early, so neither Changed nor the notification fires for a no-op
            // assignment.
            if (Model.DimmingLevel == value)
                return;
            Model.DimmingLevel = value;
            Changed?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(DimmingLevel));
        }
    }

    public int Index
    {
        get => Model.Index;
        set
        {
            Model.Index = value;
            NotifyPropertyChanged(nameof(Index));
        }
    }

    public bool IsCurrent
    {
        get => Model.IsCurrent;
        set
        {
            if (Model.IsCurrent == value)
                return;
            Model.IsCurrent = value;
            Changed?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(IsCurrent));
        }
    }

    public string Description
    {
        get => Model.Description;
        set
        {
            // The current Description may be null.
            if (string.Equals(Model.Description, value))
                return;
            Model.Description = value;
            Changed?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(Description));
        }
    }

    public bool IsEnabled
    {
        get => Model.IsEnabled;
        set
        {
            if (Model.IsEnabled == value)
                return;
            Model.IsEnabled = value;
            Changed?.Invoke(this, EventArgs.Empty);
            NotifyPropertyChanged(nameof(IsEnabled));
        }
    }
    #endregion
    
    /// <summary>
    /// Re-raises notifications without touching the model, so bindings reread DimmingLevel and
    /// IsEnabled after the model changes outside these setters; Changed is not raised.
    /// </summary>
    public void Update()
    {
        NotifyPropertyChanged(nameof(DimmingLevel));
        NotifyPropertyChanged(nameof(IsEnabled));
    }

    public void UpdateCurrentNextItems()
    {
        // Only the first schedule flagged IsCurrent counts; when none is, curr is null and every
        // item's flags are set by comparing its model against null.
        var curr = Model.Schedules.Find(a => a.IsCurrent);
        foreach (var svm in SelectedScheduleListVm.ScheduleItems)
        {
            svm.IsPlaying = svm.Model.Equals(curr?.CurrentScheduleItem);
            svm.IsNextForPlay = svm.Model.Equals(curr?.NextScheduleItem);
        }
    }
}
