/*
 * Base view model for an application workspace. It builds the menus, toolbar groups, tree context
 * menu and hot keys that all workspaces share, and wires them to the selection, scene, project,
 * settings and dialog services it is given. The constructor fills several template collections in
 * a fixed order: _itemTemplatesDict keyed by localized caption, _toolbarTemplatesDict,
 * _contextTemplateDict and _baseHotKeys. Derived workspaces then pick from these to build
 * LeftMenu, RightMenu, the toolbar and their own hot key list in LoadHotKeys. Project actions go
 * through LCApplication and the project manager, and close and export prompt to save first. Recent
 * projects are read from the application settings, and UpdateOpenMenu rebuilds the Open submenu
 * from them.
 */
using DevExpress.Xpf.Core;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.History;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Providers = AlbeDor.Model.Services.Providers;

namespace AlbeDor.ViewModel.Rooms;

using Windows = System.Windows;
using UI = AlbeDor.UI.Strings.Resources;
using Rooms = AlbeDor.Model.Rooms.Rooms;

/// <summary>
/// Abstract: derived workspaces supply LoadHotKeys and HardwareSignalVisibility, and set LeftMenu,
/// RightMenu and _toolbarTemplate, which the members here read.
/// </summary>
public abstract class RoomVM : BaseViewModel<Room>
{
    /// <summary>
    /// Save callback from the owner. SaveProject returns its result, or true when no callback was
    /// given.
    /// </summary>
    private readonly Func<bool> _isSave;
    protected readonly ISelection _selection;
    protected readonly IScenarioPlayer _scenarioPlayer;
    protected readonly IUpdatingService _updatingService;
    protected readonly ILayerManager _layerManager;
    /// <summary>
    /// One instance is shared by the context menu Delete item and the DELETE hot key, so both act
    /// on the same selection and room manager.
    /// </summary>
    private readonly RemoveSelectedLCObjectsCmd _removeCommand;
    /// <summary>
    /// Built in the constructor before InitGeneralMenuCommands, because the View menu spreads these
    /// items into its sub items.
    /// </summary>
    private readonly List<PanelCheckButtonVM> _panelsMenuItems;

    protected readonly IRoomManager RoomManager;

    protected readonly IsolateButtonVM _isolateButtonVM;
    protected readonly EnviromentPresetsComboVM _presetsComboBox;
    protected readonly CamerasComboVM _camerasComboBox;
    protected readonly SceneManager mv;
    protected readonly IProjectManager _projectManager;
    protected readonly IInteractionService mw;
    protected ISettingsService _settingsService;

    protected BaseButtonVM _toolbarTemplate;
    /// <summary>
    /// Toolbar groups keyed by ToolbarCmds, for derived workspaces to place on their toolbar.
    /// </summary>
    protected Dictionary<ToolbarCmds, RootButtonVM> _toolbarTemplatesDict;
    /// <summary>
    /// Menu items keyed by their localized caption string. ConstructFileMenu, CreateHelpMenu and
    /// UpdateOpenMenu look entries up by those same caption values.
    /// </summary>
    protected Dictionary<string, BaseButtonVM> _itemTemplatesDict;
    /// <summary>
    /// Tree context menu entries keyed by TreeContextMenuCmd, filled by InitBaseContextMenuItems.
    /// </summary>
    protected Dictionary<TreeContextMenuCmd, BaseButtonVM> _contextTemplateDict;
    /// <summary>
    /// Hot keys common to every workspace, keyed by Operation, built in InitHotKeysCommand.
    /// </summary>
    protected Dictionary<Operation, Providers.HotKeyAccordance> _baseHotKeys;
    /// <summary>
    /// Assigned only when Global.Helper.IsDevelopingMode is true; otherwise it stays null.
    /// </summary>
    protected List<Providers.HotKeyAccordance> _testEngineHotKeys;
    /// <summary>
    /// Starts empty here. HotKeyAccordances hands out an array copy of it, so callers cannot change
    /// the list.
    /// </summary>
    protected readonly List<Providers.HotKeyAccordance> _hotKeyItems;

    protected BaseButtonVM _contextMenuTemplate;

    protected RootButtonVM _helpMenu;

    protected ButtonVM _updateButton;
    /// <summary>
    /// Filled in place by LoadRecentProjects. It is still empty while the constructor builds the
    /// first Open menu.
    /// </summary>
    public ObservableCollection<RecentProjectItem> RecentProjects { get; set; }

    public event EventHandler ShowRoomPanelsClick;

    protected RoomVM(Room room, BlockLayoutVM[] blocksLayoutVm, ISelection selection, Func<bool> isSave, IProjectManager projectManager, ILayerManager layerManager, SceneManager sceneManager, IRoomManager roomManager, ISettingsService settingsService, IInteractionService interactionService, IScenarioPlayer scenarioPlayer, IUpdatingService updatingService) : base(room)
    {
        _projectManager = projectManager;
        _layerManager = layerManager;
        _scenarioPlayer = scenarioPlayer;
        RoomManager = roomManager;
        _isSave = isSave;
        mv = sceneManager;
        _settingsService = settingsService;
        mw = interactionService;
        _selection = selection;
        _updatingService = updatingService;
        _hotKeyItems = new List<Providers.HotKeyAccordance>();
        _removeCommand = new RemoveSelectedLCObjectsCmd(selection, RoomManager);

        _isolateButtonVM = new IsolateButtonVM(sceneManager, _selection, Model.RoomState);
        _presetsComboBox = new EnviromentPresetsComboVM(settingsService, interactionService);
        _camerasComboBox = new CamerasComboVM(sceneManager, selection);
        _panelsMenuItems = GetPanelsMenuItems(blocksLayoutVm);
        RecentProjects = new ObservableCollection<RecentProjectItem>();

        // The order matters. InitGeneralMenuCommands creates _newProjectCommand,
        // _showProjectGridWindowCommand and the About, Controls Guide and Update entries.
        // InitHotKeysCommand and CreateHelpMenu read those, so running them earlier would give hot
        // keys null commands or make the dictionary lookups throw KeyNotFoundException.
        InitGeneralMenuCommands();
        InitGeneralToolbarCommands();
        InitBaseContextMenuItems();
        InitHotKeysCommand();
        // LoadHotKeys is abstract and runs inside this base constructor, before the body of any
        // derived constructor. An override can rely only on fields set above and on field
        // initializers.
        LoadHotKeys();
        CreateHelpMenu();

        // The handler writes to _helpMenu and _updateButton, so it is attached after
        // CreateHelpMenu. Both get the same flag b, even when the Update item is left out of the
        // Help menu.
        _updatingService.HasUpdatesChanged += (sender, b) =>
        {
            _helpMenu.IsAttention = b;
            _updateButton.IsAttention = b;
        };
    }

    /// <summary>
    /// Null when Model is null, thanks to the null-conditional access.
    /// </summary>
    internal RoomState RoomState => Model?.RoomState;
    /// <summary>
    /// Reads Model.History on every use, so undo and redo always act on the current model's
    /// history.
    /// </summary>
    HistoryManager hm => Model.History;

    public abstract Visibility HardwareSignalVisibility { get; }
    protected abstract void LoadHotKeys();
    public List<BaseButtonVM> LeftMenu { get; protected set; }
    public List<BaseButtonVM> RightMenu { get; protected set; }
    /// <summary>
    /// Returns a new list on every get. Changing it does not alter the template, and the cast
    /// throws if _toolbarTemplate is not a RootButtonVM.
    /// </summary>
    public List<BaseButtonVM> ToolBar => new List<BaseButtonVM>(((RootButtonVM)_toolbarTemplate).SubItems);
    public IEnumerable<Providers.HotKeyAccordance> HotKeyAccordances => _hotKeyItems.ToArray();

    /// <summary>
    /// Only blocks with AllowClose get an item. A layout that cannot be closed has no toggle in the
    /// View menu.
    /// </summary>
    private static List<PanelCheckButtonVM> GetPanelsMenuItems(BlockLayoutVM[] blocks)
    {
        var result = new List<PanelCheckButtonVM>();
        foreach (var blockLayoutVm in blocks)
        {
            if (blockLayoutVm.AllowClose)
            {
                // The click handler flips the block's Closed flag, so each click alternately hides
                // and shows the panel.
                var item = new PanelCheckButtonVM(blockLayoutVm.Caption, ToolbarIcons.Check,
                    _ => blockLayoutVm.Closed = !blockLayoutVm.Closed, blockLayoutVm);
                // Keeps the menu open after a click, so several panels can be toggled in one
                // visit.
                item.StaysOpenOnClick = true;
                result.Add(item);
            }
        }
        return result;
    }

    private void InitBaseContextMenuItems()
    {
        _contextTemplateDict = new Dictionary<TreeContextMenuCmd, BaseButtonVM>();

        // Add To submenu, which stores the selection either as a stored selection or into a layer.
        var addTo = new List<BaseButtonVM>();
        addTo.Add(new StorageSelectionButtonVM(UI.ContextMenu_StoredSelection, _selection, mv));
        addTo.Add(new LayersButtonVM(UI.ContextMenu_Layer, _selection, _layerManager, mv));
        _contextTemplateDict[TreeContextMenuCmd.AddTo] = new RootButtonVM(UI.ContextMenu_AddTo, addTo, true);

        // Select submenu: similar objects, the parent, or the children of the current selection.
        var select = new ButtonVM[]
        {
            new ButtonVM(UI.ContextMenu_Similar, new SelectSimilarCmd(_selection, mv)),
            new ButtonVM(UI.ContextMenu_Parent, new SelectParentCmd(_selection, mv)),
            new ButtonVM(UI.ContextMenu_CollapseChildren, new SelectChildrenCmd(_selection))
        };
        _contextTemplateDict[TreeContextMenuCmd.Select] = new RootButtonVM(UI.ContextMenu_Select, select, true);

        // The Hide group uses show commands with false to hide. Show All is the same ShowAllCmd
        // type with true, placed after a separator.
        var hide = new BaseButtonVM[]
        {
            new ButtonVM(UI.ContextMenu_HideSelected,
                new ShowSelectionCmd(_selection, false)),
            new ButtonVM(UI.ContextMenu_HideUnselected,
                new ShowUnselectionCmd(_selection, mv, false)),
            new ButtonVM(UI.ContextMenu_HideAll, new ShowAllCmd(mv, false)),
            new SeparatorBaseButtonVM(),
            new ButtonVM(UI.ContextMenu_ShowAll,
                new ShowAllCmd(mv, true))
        };
        _contextTemplateDict[TreeContextMenuCmd.Hide] = new RootButtonVM(UI.ContextMenu_Hide, hide, true);

        // The Freeze group follows the Hide layout: three freeze commands with true, a separator,
        // then FreezeAllCmd with false to unfreeze everything.
        var freeze = new BaseButtonVM[]
        {
            new ButtonVM(UI.ContextMenu_FreezeSelected,
                new FreezeSelectionCmd(_selection, true)),
            new ButtonVM(UI.ContextMenu_FreezeUnselected,
                new FreezeUnselectionCmd(_selection, mv, true)),
            new ButtonVM(UI.ContextMenu_FreezeAll, new FreezeAllCmd(mv, true)),
            new SeparatorBaseButtonVM(),
            new ButtonVM(UI.ContextMenu_UnfreezeAll, new FreezeAllCmd(mv, false))
        };
        _contextTemplateDict[TreeContextMenuCmd.Freeze] = new RootButtonVM(UI.ContextMenu_Freeze, freeze, true);

        // Close and Open are the same FixedGeometryCmd with true and false. These two instances
        // are reused in both the Group and the Cluster submenus.
        var close = new ButtonVM(UI.ContextMenu_Close, new FixedGeometryCmd(_selection, true));
        var open = new ButtonVM(UI.ContextMenu_Open, new FixedGeometryCmd(_selection, false));

        var group = new ButtonVM[] { open, close, new ButtonVM(UI.Cmd_Group, new GroupCmd(_selection)), new ButtonVM(UI.Cmd_UnGroup, new UnGroupCmd(_selection)) };
        _contextTemplateDict[TreeContextMenuCmd.Group] = new RootButtonVM(UI.ContextMenu_Group, group, true) { SeparatorId = 1 };

        // A separate StorageSelectionButtonVM instance from the one inside Add To, exposed as a
        // top-level entry.
        _contextTemplateDict[TreeContextMenuCmd.StorageSelection] = new StorageSelectionButtonVM(UI.ContextMenu_StoredSelection, _selection, mv);
        _contextTemplateDict[TreeContextMenuCmd.Clone] = new ButtonVM(UI.ContextMenu_Clone, new CloneTransformationObjectsCmd(_selection, mv, _layerManager));
        _contextTemplateDict[TreeContextMenuCmd.Rename] = new ButtonVM(UI.ContextMenu_Rename, new RenameCmd(_selection, mw));
        _contextTemplateDict[TreeContextMenuCmd.Delete] = new ButtonVM(UI.ContextMenu_Delete, _removeCommand);

        _contextTemplateDict[TreeContextMenuCmd.Cluster] = new RootButtonVM(UI.ContextMenu_Cluster, new ButtonVM[]
        {
            new ButtonVM(UI.Cmd_ConvertClusterToGroup, new ConvertClusterToGroupCmd(_selection)),
            open, close
        }, true)
        { SeparatorId = 2 };
    }

    /// <summary>
    /// Runs action synchronously on the caller's thread with a wait indicator over the main window,
    /// found through the interaction service by the view name "MainWindow".
    /// </summary>
    private void WaitWrapper(string status, Action action)
    {
        var splashScreen = SplashScreenManager.CreateWaitIndicator();
        splashScreen.ViewModel.Status = status;
        var window = mw.GetView("MainWindow") as Window;
        // With showDelay 700 the indicator appears only if the action is still running after 700
        // ms. WindowAndOwner blocks input to the window while it runs.
        splashScreen.Show(window, inputBlock: InputBlockMode.WindowAndOwner, showDelay: 700);
        try
        {
            action.Invoke();
        }
        finally
        {
            // In finally, so the indicator closes even when Undo or Redo throws. The exception
            // still propagates to the command.
            SplashScreenManager.CloseAll();
        }
    }

    private void InitGeneralToolbarCommands()
    {
        _toolbarTemplatesDict = new Dictionary<ToolbarCmds, RootButtonVM>();
        // Undo and Redo buttons run the history action under WaitWrapper. Each can execute only
        // while hm.CanUndo or hm.CanRedo is true.
        _toolbarTemplatesDict[ToolbarCmds.UndoRedo] = new RootButtonVM(UI.UndoRedo, new[]
        {
             new UndoRedoButtonVM(UI.Undo, MainToolbarIcons.Undo, new HistoryActionViewModel(hm, mv, true), new RelayCommand(_ =>
             {
                 WaitWrapper(UI.Undo, () => { hm.Undo(); });
             }, _ => hm.CanUndo)),
             new UndoRedoButtonVM(UI.Redo, MainToolbarIcons.Redo, new HistoryActionViewModel(hm, mv, false), new RelayCommand(_ =>
             {
                 WaitWrapper(UI.Redo, () => { hm.Redo(); });
             }, _ => hm.CanRedo))
        });

        _toolbarTemplatesDict[ToolbarCmds.GraphicMode] = new RootButtonVM(UI.ViewSettings,
            new BaseButtonVM[]
            {
                    new GridVisibilityButtonVM(RoomManager),
                    new ViewPortButtonVM(UI.ViewPortType, RoomManager)
            });

        // Created here with no sub items.
        _toolbarTemplatesDict[ToolbarCmds.ClusterSelectionLevel] = new RootButtonVM(UI.SelectionLevel,
            new BaseButtonVM[]
            {
            });

        // Part and Whole selection modes. The chosen item is pushed to RoomState by
        // OnSelectModeChange.
        var cmbItems = new List<object>
        {
            new ComboEnumItemVM(SelectMode.Part, true) { Glyph = MainToolbarIcons.SelectPart },
            new ComboEnumItemVM(SelectMode.Whole, true) { Glyph = MainToolbarIcons.SelectWhole }
        };

        var cmb = new ComboBoxVM(UI.SelectionFunction, cmbItems)
        {
            Style = ComboBoxVM.ComboStyle.Iconable
        };
        cmb.SelectChange += OnSelectModeChange;
        // The SelectionFunction group holds two combos. The transformation center combo is
        // appended to this same group at the end of the method.
        _toolbarTemplatesDict[ToolbarCmds.SelectionFunction] = new RootButtonVM(UI.SelectionFunction, new List<BaseButtonVM>() { cmb });

        var systemTransformationCmbItems = new List<object>
        {
            new ComboEnumItemVM(TransformationCenterTypes.CenterPivot, true) { Glyph = MainToolbarIcons.CenterPivot},
            new ComboEnumItemVM(TransformationCenterTypes.CenterSelection, true) { Glyph = MainToolbarIcons.CenterSelection}
        };
        var systemTransformationCmb = new ComboBoxVM(UI.TransformationCenter, systemTransformationCmbItems)
        {
            Style = ComboBoxVM.ComboStyle.Iconable
        };
        systemTransformationCmb.SelectChange += OnTransformationCenterSystemChange;
        // Relies on the SelectionFunction entry created above; swapping the two statements would
        // throw KeyNotFoundException.
        _toolbarTemplatesDict[ToolbarCmds.SelectionFunction].SubItems.Add(systemTransformationCmb);
    }

    private void InitGeneralMenuCommands()
    {
        // Kept in fields because InitHotKeysCommand reuses these exact instances for CTRL+N and
        // CTRL+O.
        _showProjectGridWindowCommand = new Command(() => ShowOpenProjectDialog());
        _newProjectCommand = new Command(() => OnStartProject());

        _itemTemplatesDict = new Dictionary<string, BaseButtonVM>();
        _itemTemplatesDict[UI.New] = new ButtonVM(UI.New, _newProjectCommand);

        // Deletes this workspace's stored layout through the model, then loads the layout again.
        var backLayout = new ButtonVM(UI.RestoreCurrentRoom, new RelayCommand(_ =>
        {
            Model.DeleteLayout();
            Model.LoadLayout();
        }));

        // Deletes the stored layouts of all workspaces through the room manager, but reloads only
        // the current workspace's layout.
        var restoreLayouts = new ButtonVM(UI.RestoreAllRooms, new RelayCommand(_ =>
        {
            RoomManager.DeleteLayouts();
            Model.LoadLayout();
        }));

        // View menu: the closable panel toggles, a separator, then the two layout restore items.
        _itemTemplatesDict[UI.View] = new RootButtonVM(UI.View,
        [
            .. _panelsMenuItems,
            new SeparatorBaseButtonVM(),
            backLayout,
            restoreLayouts
        ]);
        _itemTemplatesDict[UI.Panels] = new RootButtonVM(UI.Panels);
        _itemTemplatesDict[UI.ShowAllPanels] = new ButtonVM(UI.ShowAllPanels, new RelayCommand(_ => ShowRoomPanelsClick?.Invoke(this, EventArgs.Empty)));

        // RecentProjects was just created empty, so this loop adds nothing. The Open menu holds
        // only the dialog item and a separator until UpdateOpenMenu rebuilds it.
        var recentButtons = new List<ButtonVM>();
        foreach (var item in RecentProjects)
        {
            recentButtons.Add(new ButtonVM(item.Name, item.OpenProjectCommand));
        }

        _itemTemplatesDict[UI.Menu_Open] = new RootButtonVM(UI.Menu_Open,
            [
                new ButtonVM(UI.Menu_OpenWithDots, _showProjectGridWindowCommand),
                new SeparatorBaseButtonVM(),
                .. recentButtons
            ]);
        // Saves straight through LCApplication without any prompt, like the CTRL+S hot key.
        _itemTemplatesDict[UI.Save] = new ButtonVM(UI.Save, new Command(() => LCApplication.Instance.SaveProject()));
        _itemTemplatesDict[UI.SaveAs] = new ButtonVM(UI.SaveAs, new Command(() => ShowProjectSaveAsWindow()));
        _itemTemplatesDict[UI.Menu_Configuration] = new ButtonVM(
            UI.Menu_Configuration, new Command(() => OpenSettingDialog()));
        _itemTemplatesDict[UI.Menu_ProjectInfo] = new ButtonVM(
            UI.Menu_ProjectInfo, new Command(() => OpenProjectInfoDialog()));
        _itemTemplatesDict[UI.Close] = new ButtonVM(UI.Close, new Command(() => DoCloseProject()));
        _itemTemplatesDict[UI.Exit] = new ButtonVM(UI.Exit, new Command(() => mw.CloseApplication()));

        _itemTemplatesDict[UI.Menu_About] = new ButtonVM(UI.Menu_About, new Command(() =>
        {
            // The scenario player is paused before the About window opens. Update, Save As, Open
            // and SFX export do the same.
            _scenarioPlayer.Pause();
            mw.ShowAboutWindow();
        }));

        _itemTemplatesDict[UI.ReportError] = new ButtonVM(UI.ReportError, new Command(() =>
        {
            mw.ShowErrorReportWindow();
        }));

        _itemTemplatesDict[UI.Menu_ControlsGuide] = new ButtonVM(UI.Menu_ControlsGuide, new Command(() =>
        {
            mw.ShowControlGuideWindow();
        }));

        // Enabled only while the project manager reports that the project has been saved.
        _itemTemplatesDict[UI.Menu_ExportToSfx] = new ButtonVM(UI.Menu_ExportToSfx, new Command(ExportToSfx,
            _ => _projectManager.IsProjectWasSaved()));

        // Stored in a field so the HasUpdatesChanged handler can set its attention flag.
        _updateButton = new ButtonVM(UI.Menu_Update, ToolbarIcons.ActiveLayer, new Command(() =>
            {
                _scenarioPlayer.Pause();

                mw.ShowUpdateWindow();
            }));
        _itemTemplatesDict[UI.Menu_Update] = _updateButton;

        _itemTemplatesDict[UI.ControlXExport] = new ButtonVM(UI.ControlXExport, new Command(() => mw.ShowExportLightControlDialog()));
    }

    #region Команды

    /// <summary>
    /// Virtual, so a workspace can show a different settings dialog. F10 also reaches it through
    /// the hot key.
    /// </summary>
    public virtual void OpenSettingDialog()
    {
        // Case-sensitive Contains on the application name. "Control" or "Visualizer" anywhere in
        // the name makes isControl true.
        bool isControl = Global.Helper.ApplicationName.Contains("Control") ||
                         Global.Helper.ApplicationName.Contains("Visualizer");

        var vm = new SettingsDialogVM(_settingsService, mw, _selection, false, isControl);
        mw.ShowDialog(vm);
    }

    private void OpenProjectInfoDialog()
    {
        // Without an open project the info window is not shown.
        if (_projectManager.CurrentProject == null)
            return;

        // The callback passed in marks the project as changed.
        mw.ShowProjectInfo(() => _projectManager.IsProjectChanged = true);
    }

    /// <summary>
    /// Builds one checked button per available workspace, leaving out the start room. A workspace in
    /// AvailableRooms that is missing from the caption map below makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    protected CheckButtonVM[] GetRoomsMenu(string activeRoom)
    {
        // The Player workspace is captioned as the scheduler when the application name contains
        // "Control". For example, with the name "AlbeDor.Control", Rooms.Player is shown with
        // UI.RoomScheduler.
        Dictionary<Rooms, string> rooms = new Dictionary<Rooms, string>()
            {
                { Rooms.Scene, UI.RoomScene },
                { Rooms.Raster, UI.RoomRaster },
                { Rooms.Scenario, UI.RoomScenario },
                { Rooms.Player, Global.Helper.ApplicationName.Contains("Control") ? 
                    UI.RoomScheduler : UI.RoomPlayer },
                { Rooms.Engineering, UI.RoomEngineering },
                { Rooms.Documentation, UI.RoomDocumentation }
            };

        var result = new List<CheckButtonVM>();
        // AvailableRooms sets which items exist and in what order. The Start workspace never gets
        // a menu item.
        foreach (var availableRoom in RoomManager.AvailableRooms)
        {
            if (availableRoom == Rooms.Start)
                continue;

            var item = new CheckButtonVM(rooms[availableRoom], ToolbarIcons.None)
            {
                Command = new RelayCommand(_ => RoomChanged(availableRoom), _ => Model.Type != availableRoom),
                IsChecked = activeRoom.Equals(rooms[availableRoom], StringComparison.InvariantCultureIgnoreCase)
            };
            result.Add(item);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Returns true when there is no save callback.
    /// </summary>
    protected bool SaveProject() => _isSave?.Invoke() ?? true;

    /// <summary>
    /// Returns whether the caller may go on: true when the project manager says there is nothing to
    /// save, false on Cancel.
    /// </summary>
    protected bool TrySaveProject()
    {
        if (!_projectManager.CanSaveProject)
            return true;

        var answer = mw.ShowInformationBox(string.Format(UI.SaveChanges, _projectManager.ProjectName),
            UI.Save, MessageWindowButtons.YesNoCancel);
        if (answer == MessageWindowResult.Cancel)
            return false;

        // No returns true without saving. Yes returns the result of SaveProject, so a failed save
        // also stops the caller.
        return answer != MessageWindowResult.Yes || SaveProject();
    }

    protected void ShowOpenProjectDialog()
    {
        _scenarioPlayer.Pause();
        // Uses the WinForms OpenFileDialog, starting in the project settings path and filtered by
        // the localized project filter.
        var dlg = new Windows.Forms.OpenFileDialog
        {
            Filter = UI.FileDialog_project_filter,
            InitialDirectory = _settingsService.ProjectSettingsPath
        };

        if (dlg.ShowDialog() == Windows.Forms.DialogResult.OK)
        {
            var path = dlg.FileName;
            // A file the project manager refuses to open is silently ignored; no message is shown.
            if (_projectManager.CanOpenFile(path))
                StartProject(path);
        }
    }

    /// <summary>
    /// Resets isolation first, so isolation from the old project is not carried over. A null name
    /// starts a new project.
    /// </summary>
    private void StartProject(string? name = null)
    {
        CheckIsolate();
        LCApplication.Instance.StartProject(name);
    }

    /// <summary>
    /// Начать новый проект. начинается немедленно, без запроса сохранения текущего проекта
    /// </summary>
    protected void OnStartProject() => StartProject(null);

    /// <summary>
    /// Writes the selected mode to RoomState only when it differs. Senders or items of any other
    /// type are ignored.
    /// </summary>
    private void OnSelectModeChange(object sender, EventArgs e)
    {
        if (sender is ComboBoxVM cb && cb.SelectItem is ComboEnumItemVM enumItem && enumItem.Value is SelectMode selectMode)
            if (Model.RoomState.SelectMode != selectMode)
                Model.RoomState.SelectMode = selectMode;
    }

    /// <summary>
    /// Same pattern as OnSelectModeChange, for the transformation center setting.
    /// </summary>
    private void OnTransformationCenterSystemChange(object sender, EventArgs e)
    {
        if (sender is ComboBoxVM cb && cb.SelectItem is ComboEnumItemVM enumItem && enumItem.Value is TransformationCenterTypes transformationCenterTypes)
            if (Model.RoomState.TransformationCenter != transformationCenterTypes)
                Model.RoomState.TransformationCenter = transformationCenterTypes;
    }

    /// <summary>
    /// Resets isolation, asks the room manager to switch workspaces, then asks the main window, if
    /// any, to redraw.
    /// </summary>
    protected virtual void RoomChanged(Rooms type)
    {
        CheckIsolate();
        RoomManager.ChangeRoom(type);
        Windows.Application.Current.MainWindow?.InvalidateVisual();
    }

    #endregion Команды

    /// <summary>
    /// Needs the About, Controls Guide and Update entries from InitGeneralMenuCommands. The links
    /// submenu is built fresh from GetLinksSubItems.
    /// </summary>
    private void CreateHelpMenu()
    {
        var links = new RootButtonVM(UI.Menu_Links, GetLinksSubItems());
        var items = new List<BaseButtonVM>
        {
            _itemTemplatesDict[UI.Menu_About],
            _itemTemplatesDict[UI.Menu_ControlsGuide],
            links
        };

        // IsWithUpdates is virtual and read during the base constructor. An override must not
        // depend on state that the derived constructor sets.
        if (IsWithUpdates)
            items.Add(_itemTemplatesDict[UI.Menu_Update]);

        _helpMenu = new RootButtonVM(UI.Help, items);
    }

    /// <summary>
    /// When overridden to false, the Update item is left out of the Help menu, but _updateButton
    /// still exists.
    /// </summary>
    protected virtual bool IsWithUpdates => true;

    /// <summary>
    /// Builds the File menu with an icon chosen by the exact application name. Any other name gets
    /// the generic application icon.
    /// </summary>
    protected BarButtonVM ConstructFileMenu(params string[] subitems)
    {
        var file = new BarButtonVM("File",
            Global.Helper.ApplicationName switch
            {
                "AlbeDor.Player" => MainToolbarIcons.PlayerApplicationIcon,
                "AlbeDor.Control" => MainToolbarIcons.ControlApplicationIcon,
                "AlbeDor.Visualizer" => MainToolbarIcons.VisualizerApplicationIcon,
                _ => MainToolbarIcons.ApplicationIcon
            }, null);
        // Each argument must be a caption key present in _itemTemplatesDict, or the lookup throws
        // KeyNotFoundException. Items appear in argument order.
        foreach (var item in subitems)
            file.SubItems.Add(_itemTemplatesDict[item]);
        return file;
    }


    public virtual void Activate()
    {
    }

    /// <summary>
    /// Leaving a workspace resets isolation, the same as switching workspaces or starting a
    /// project.
    /// </summary>
    public virtual void Deactivate()
    {
        CheckIsolate();
    }

    private void DoCloseProject()
    {
        // Closes only if the user did not cancel the save prompt, then switches to the start
        // workspace.
        if (TrySaveProject())
        {
            _projectManager.CloseProject();
            RoomManager.ChangeRoom(Rooms.Start);
        }
    }

    /// <summary>
    /// Pauses playback, then opens the save window with true.
    /// </summary>
    private void ShowProjectSaveAsWindow()
    {
        _scenarioPlayer.Pause();
        mw.ShowNewSaveWindow(true);
    }

    /// <summary>
    /// Resets the isolate button state.
    /// </summary>
    private void CheckIsolate()
    {
        _isolateButtonVM.Reset();
    }

    private Command _newProjectCommand;
    private Command _showProjectGridWindowCommand;

    /// <summary>
    /// F10, CTRL+N, CTRL+O, CTRL+Z, CTRL+Y, Z, DELETE, CTRL+S, the ALT viewport keys, G, L, F and
    /// F5. Derived workspaces decide which of these to register.
    /// </summary>
    private void InitHotKeysCommand()
    {
        _baseHotKeys = new Dictionary<Operation, Providers.HotKeyAccordance>();
        _baseHotKeys.Add(Operation.OpenOptionsWindow, new Providers.HotKeyAccordance("F10",
            new Command(() => OpenSettingDialog()), UI.OpenSettingsWindow, Visibility.Visible));
        _baseHotKeys.Add(Operation.NewProject, new Providers.HotKeyAccordance(
            "CTRL+N", _newProjectCommand, UI.NewProject, Visibility.Visible));
        _baseHotKeys.Add(Operation.OpenProject, new Providers.HotKeyAccordance(
            "CTRL+O", _showProjectGridWindowCommand, UI.OpenProject, Visibility.Visible));
        // Undo and Redo here call the history directly, without the wait indicator the toolbar
        // buttons use.
        _baseHotKeys.Add(Operation.Undo, new Providers.HotKeyAccordance("CTRL+Z",
            new Command(() => Model.History.Undo()), UI.Undo, Visibility.Visible));
        _baseHotKeys.Add(Operation.Redo, new Providers.HotKeyAccordance("CTRL+Y",
            new Command(() => Model.History.Redo()), UI.Redo, Visibility.Visible));
        _baseHotKeys.Add(Operation.ResetCamera, new Providers.HotKeyAccordance("Z",
            new Command(() => ResetCamera()), UI.SetCameraDefaultPos, Visibility.Visible));
        _baseHotKeys.Add(Operation.Delete, new Providers.HotKeyAccordance(
            "DELETE", _removeCommand, UI.DeleteSelected, Visibility.Visible));
        _baseHotKeys.Add(Operation.Save, new Providers.HotKeyAccordance(
            "CTRL+S", new Command(() => LCApplication.Instance.SaveProject()), UI.Save, Visibility.Visible));
        _baseHotKeys.Add(Operation.MaximizeRestoreActiveViewport, new Providers.HotKeyAccordance(
            "ALT+W", new Command(() => mv.Engine.MaximizeRestoreActiveViewport()), UI.MaximizeRestoreActiveViewport, Visibility.Visible));
        // The ALT keys set the active viewport's camera: A left, D right, Z front, C back, S top,
        // X bottom, F free. ALT+W maximizes or restores the viewport.
        _baseHotKeys.Add(Operation.ActiveViewportViewLeft, new Providers.HotKeyAccordance(
            "ALT+A", new Command(() => mv.Engine.SetActiveViewportViewType(CommonEntities.Enums.CameraViewType.Left)), UI.ActiveViewportViewLeft, Visibility.Visible));
        _baseHotKeys.Add(Operation.ActiveViewportViewRight, new Providers.HotKeyAccordance(
            "ALT+D", new Command(() => mv.Engine.SetActiveViewportViewType(CommonEntities.Enums.CameraViewType.Right)), UI.ActiveViewportViewRight, Visibility.Visible));
        _baseHotKeys.Add(Operation.ActiveViewportViewFront, new Providers.HotKeyAccordance(
            "ALT+Z", new Command(() => mv.Engine.SetActiveViewportViewType(CommonEntities.Enums.CameraViewType.Front)), UI.ActiveViewportViewFront, Visibility.Visible));
        _baseHotKeys.Add(Operation.ActiveViewportViewBack, new Providers.HotKeyAccordance(
            "ALT+C", new Command(() => mv.Engine.SetActiveViewportViewType(CommonEntities.Enums.CameraViewType.Back)), UI.ActiveViewportViewBack, Visibility.Visible));
        _baseHotKeys.Add(Operation.ActiveViewportViewTop, new Providers.HotKeyAccordance(
            "ALT+S", new Command(() => mv.Engine.SetActiveViewportViewType(CommonEntities.Enums.CameraViewType.Top)), UI.ActiveViewportViewTop, Visibility.Visible));
        _baseHotKeys.Add(Operation.ActiveViewportViewBottom, new Providers.HotKeyAccordance(
            "ALT+X", new Command(() => mv.Engine.SetActiveViewportViewType(CommonEntities.Enums.CameraViewType.Bottom)), UI.ActiveViewportViewBottom, Visibility.Visible));
        _baseHotKeys.Add(Operation.ActiveViewportViewFree, new Providers.HotKeyAccordance(
            "ALT+F", new Command(() => mv.Engine.SetActiveViewportViewType(CommonEntities.Enums.CameraViewType.Free)), UI.ActiveViewportViewFree, Visibility.Visible));
        _baseHotKeys.Add(Operation.Grid, new Providers.HotKeyAccordance(
            "G", new Command(() => RoomManager.Grid3DVisibility = !RoomManager.Grid3DVisibility), UI.Primary3DGridVisible, Visibility.Visible));
        // Toggles the light: On becomes Off, and any other value becomes On.
        _baseHotKeys.Add(Operation.Light, new Providers.HotKeyAccordance(
            "L", new Command(() => RoomManager.LightOnOff = RoomManager.LightOnOff == CommonEntities.Enums.Light.On ? CommonEntities.Enums.Light.Off : CommonEntities.Enums.Light.On), UI.Light, Visibility.Visible));
        _baseHotKeys.Add(Operation.FakeColors, new Providers.HotKeyAccordance(
            "F", new Command(() => RoomManager.UseFakeColors = !RoomManager.UseFakeColors), UI.FakeColors, Visibility.Visible));
        // Pushes every lamp's light sources to the engine again and rebuilds the voxels.
        _baseHotKeys.Add(Operation.Redraw, new Providers.HotKeyAccordance(
            "F5", new Command(() => mv.UpdateEngineInstances(mv.GetPrimitives<LCLamp>(), onlyLights: true, rebuildVoxels: true)), UI.RecalculateLight, Visibility.Visible));

        //temporary commands for checking light on frame, just for testing
        if (Global.Helper.IsDevelopingMode)
            InitTestHotKeysForEngine();
    }

    /// <summary>
    /// Twenty keys: CTRL+F1 to CTRL+F10 call DebugEntry(n, true) and SHIFT+F1 to SHIFT+F10 call
    /// DebugEntry(n, false), for n from 1 to 10. They go into _testEngineHotKeys, not _baseHotKeys.
    /// </summary>
    private void InitTestHotKeysForEngine()
    {
        _testEngineHotKeys = new List<Providers.HotKeyAccordance>();
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F1",
            new Command(() => mv.Engine.DebugEntry(1, true)), "TestEngine on F1.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F2",
            new Command(() => mv.Engine.DebugEntry(2, true)), "TestEngine on F2.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F3",
            new Command(() => mv.Engine.DebugEntry(3, true)), "TestEngine on F3.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F4",
            new Command(() => mv.Engine.DebugEntry(4, true)), "TestEngine on F4.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F5",
            new Command(() => mv.Engine.DebugEntry(5, true)), "TestEngine on F5.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F6",
            new Command(() => mv.Engine.DebugEntry(6, true)), "TestEngine on F6.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F7",
            new Command(() => mv.Engine.DebugEntry(7, true)), "TestEngine on F7.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F8",
            new Command(() => mv.Engine.DebugEntry(8, true)), "TestEngine on F8.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F9",
            new Command(() => mv.Engine.DebugEntry(9, true)), "TestEngine on F9.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("CTRL+F10",
            new Command(() => mv.Engine.DebugEntry(10, true)), "TestEngine on F10.", Visibility.Visible));

        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F1",
            new Command(() => mv.Engine.DebugEntry(1, false)), "TestEngine off F1.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F2",
            new Command(() => mv.Engine.DebugEntry(2, false)), "TestEngine off F2.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F3",
            new Command(() => mv.Engine.DebugEntry(3, false)), "TestEngine off F3.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F4",
            new Command(() => mv.Engine.DebugEntry(4, false)), "TestEngine off F4.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F5",
            new Command(() => mv.Engine.DebugEntry(5, false)), "TestEngine off F5.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F6",
            new Command(() => mv.Engine.DebugEntry(6, false)), "TestEngine off F6.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F7",
            new Command(() => mv.Engine.DebugEntry(7, false)), "TestEngine off F7.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F8",
            new Command(() => mv.Engine.DebugEntry(8, false)), "TestEngine off F8.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F9",
            new Command(() => mv.Engine.DebugEntry(9, false)), "TestEngine off F9.", Visibility.Visible));
        _testEngineHotKeys.Add(new Providers.HotKeyAccordance("SHIFT+F10",
            new Command(() => mv.Engine.DebugEntry(10, false)), "TestEngine off F10.", Visibility.Visible));
    }

    /// <summary>
    /// Runs a new CameraToObjectCmd at once with a null parameter, using the current selection.
    /// </summary>
    private void ResetCamera()
    {
        new CameraToObjectCmd(_selection, mv, RoomManager).Execute(null);
    }

    /// <summary>
    /// Rebuilds RecentProjects from the application settings. It clears first, so missing settings
    /// or an empty list leave the collection empty.
    /// </summary>
    public void LoadRecentProjects()
    {
        RecentProjects.Clear();

        var apSet = (ApplicationSettings)_settingsService.GetSettings(CommonEntities.Enums.SettingsType.Application);
        if (apSet == null || !apSet.Recent.Any())
            return;

        List<RecentProjectItem> result = new List<RecentProjectItem>();
        // The cast gives the same list object as apSet.Recent, so the removals below change the
        // settings' own list.
        var recent = (List<string>)apSet.Recent;
        // Walks from the end so entries can be removed from the settings list during the loop.
        for (int i = recent.Count - 1; i >= 0; i--)
        {
            string projectPath = recent[i];
            // Drops entries that are empty, point to a missing file, or have the .lcd extension
            // (case-insensitive); none of these become menu items.
            if (string.IsNullOrEmpty(projectPath) || !File.Exists(projectPath) ||
                Path.GetExtension(projectPath)
                    .Equals(".lcd", StringComparison.CurrentCultureIgnoreCase))
            {
                apSet.Recent.Remove(projectPath);
                continue;
            }

            string name = Path.GetFileNameWithoutExtension(projectPath);
            // Collects preview images matching _searchPattern in the visualization folder next to
            // the project. Directory.GetFiles throws if that folder does not exist.
            var images = Directory.GetFiles(
                Global.LCFileManager.GetVisualizationFolderPath(
                    Path.GetDirectoryName(projectPath)), _searchPattern);
            result.Add(new RecentProjectItem(_projectManager)
            {
                Name = name,
                FullName = projectPath,
                LastModified = File.GetLastWriteTime(projectPath).ToString("yyyy-MM-dd HH:mm:ss"),
                Images = images.Length == 0 ? new string[] { string.Empty } : images
            });
        }
        // Undoes the backward walk. For a stored list A, B, C the loop visits C, B, A and the
        // reverse gives A, B, C again.
        result.Reverse();
        // This fills the existing collection instead of swapping in a new one, so anything bound
        // to it sees the loaded items.
        foreach (var item in result)
            RecentProjects.Add(item);
    }

    /// <summary>
    /// Three link items, each opening its address through GetLink.
    /// </summary>
    protected List<ButtonVM> GetLinksSubItems()
    {
        return new List<ButtonVM>
        {
            new ButtonVM(UI.AlbedorSiteSP, GetLink("lcSite")),
            new ButtonVM(UI.YoutubeLinkSP, GetLink("youtube")),
            new ButtonVM(UI.TelegramChannelSP, GetLink("telegram"))
        };
    }

    /// <summary>
    /// Chooses the address by key. An unknown key leaves url as an empty string.
    /// </summary>
    private Command GetLink(string menuPoint)
    {
        string url = string.Empty;
        switch (menuPoint)
        {
            case "youtube": url = "https://www.youtube.com/user/vendorchannel"; break;
            case "telegram": url = "https://t.me/vendorchannel"; break;
            case "lcSite": url = "https://vendor.example"; break;
        }
        // UseShellExecute hands the address to the operating system's shell, which opens it with
        // the default handler.
        return new Command(() =>
            Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true }));
    }

    /// <summary>
    /// Must run after the derived workspace has set LeftMenu. It reloads recent projects and then
    /// builds a fresh Open submenu from them.
    /// </summary>
    public virtual void UpdateOpenMenu()
    {
        LoadRecentProjects();

        var recentButtons = new List<ButtonVM>();
        foreach (var item in RecentProjects)
        {
            recentButtons.Add(new ButtonVM(item.Name, item.OpenProjectCommand));
        }
        var open = new RootButtonVM(UI.Menu_Open,
            [
                new ButtonVM(UI.Menu_OpenWithDots, _showProjectGridWindowCommand),
                new SeparatorBaseButtonVM(),
                .. recentButtons
            ]);
        // Replaces the dictionary entry, so any File menu built later with ConstructFileMenu gets
        // the new Open menu.
        _itemTemplatesDict[UI.Menu_Open] = open;

        // The Open menu sits at index 1 of the first left menu only when the application name is
        // exactly "AlbeDor", and at index 0 otherwise. This index has to match how the derived
        // workspace builds LeftMenu, and LeftMenu must already be set before this call.
        LeftMenu[0].SubItems[Global.Helper.ApplicationName ==
                              "AlbeDor" ? 1 : 0] = open;
    }

    /// <summary>
    /// Pauses playback and, when the project has unsaved changes, asks whether to save before
    /// packaging.
    /// </summary>
    private void ExportToSfx()
    {
        _scenarioPlayer.Pause();

        if (_projectManager.IsProjectChanged)
        {
            var answer = mw.ShowMessageBox(UI.SaveBeforePackage, UI.ApplicationName,
                MessageWindowButtons.YesNoCancel, MessageWindowIcons.Question);
            if (answer == MessageWindowResult.Cancel)
            {
                return;
            }
            // Yes saves first and ignores the save result. No skips saving and exports the project
            // as last saved.
            if (answer == MessageWindowResult.Yes)
                SaveProject();
        }

        // The export dialog gets the application's base directory and the current project path.
        var sfxMl = new ExportToSfxViewModel(AppDomain.CurrentDomain.BaseDirectory, _projectManager.ProjectPath);
        mw.ShowDialog(sfxMl);
    }

    /// <summary>
    /// File name pattern for preview images in a project's visualization folder, used by
    /// LoadRecentProjects.
    /// </summary>
    private const string _searchPattern = "Preview*.png";
}
