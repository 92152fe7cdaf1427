/*
 * Runs the scenario editing room: the constructor fills in menus, toolbar groups and hotkeys,
 * mostly from templates the base room supplies. Activate and Deactivate attach and detach handlers
 * for selection and light changes, and Deactivate also stops playback. A selection change pushes
 * the selected objects into the property grid and the scenario tree. The single Add action looks
 * at the first selected object and creates a child one level below it, going from scenario to task
 * to unit to track to effect. With nothing selected, Add creates a new scenario.
 */
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Entities.Nondrawable;
using System.Windows;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.CommonEntities.Interfaces;
using NLog;
using BarButtonVM = AlbeDor.ViewModel.MenuVM.BarButtonVM;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Entities.Base;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.ViewModel.Rooms
{
    /// <summary>
    /// Uses the template dictionaries, menus, hotkey tables, main window reference and services
    /// inherited from RoomVM, and extends them for scenario editing.
    /// </summary>
    public class ScenarioRoomVM : RoomVM
    {
        /// <summary>
        /// The three add commands are created over the same scenario manager, and AddItem picks one
        /// of them by the type of the selection.
        /// </summary>
        private readonly AddNewTrackCmd _addTrackCmd;
        private readonly AddUnitCmd _addUnitCmd;
        private readonly AddScenarioCmd _addScenarioCmd;
        /// <summary>
        /// Kept in step with the selection; on Activate its root item count decides whether a first
        /// item is added.
        /// </summary>
        private readonly ScenarioTreeViewModel _tree;
        /// <summary>
        /// Turns the current selection into the object the property grid shows.
        /// </summary>
        private readonly ITreeVMFactory _treeVmFactory;

        private readonly PropertyGridViewModel _propertyGrid;
        private readonly ScenarioEditorViewModel _scenarioEditorViewModel;
        private readonly EffectPreviewViewModel _effectPreviewViewModel;
        /// <summary>
        /// Used by AddItem to name a new effect inside its track.
        /// </summary>
        private readonly ScenarioManager _scenarioManager;

        public ScenarioRoomVM(Room room, BlockLayoutVM[] blocksLayoutVm, ScenarioTreeViewModel tree, 
            PropertyGridViewModel propertyGrid, ScenarioEditorViewModel scenarioEditorViewModel,
            EffectPreviewViewModel effectPreviewViewModel, ISelection selection, Func<bool> isSave, 
            IProjectManager projectManager, ScenarioManager scenarioManager, ILayerManager layerManager, 
            SceneManager logicalTree, IRoomManager roomManager, IScenarioPlayer scenarioPlayer, 
            ISettingsService settingsService, IInteractionService interactionService, 
            ITreeVMFactory treeVmFactory, IUpdatingService updatingService)
            : base(room, blocksLayoutVm, selection, isSave, projectManager, layerManager, logicalTree, roomManager, 
                settingsService, interactionService, scenarioPlayer, updatingService)
        {
            // These three arguments are required; a null one throws ArgumentNullException before
            // any command or menu is built.
            _tree = tree ?? throw new ArgumentNullException(nameof(tree));
            _propertyGrid = propertyGrid ?? throw new ArgumentNullException(nameof(propertyGrid));
            _treeVmFactory = treeVmFactory ?? throw new ArgumentNullException(nameof(treeVmFactory));
            _addTrackCmd = new AddNewTrackCmd(scenarioManager);
            _addUnitCmd = new AddUnitCmd(scenarioManager);
            _addScenarioCmd = new AddScenarioCmd(scenarioManager);
            _effectPreviewViewModel = effectPreviewViewModel;
            _scenarioEditorViewModel = scenarioEditorViewModel;
            _scenarioManager = scenarioManager;

            // The file menu entries appear in the order of these resources.
            var fileMenu = ConstructFileMenu(Resources.New, Resources.Menu_Open, Resources.Save, Resources.SaveAs,
                Resources.Menu_ProjectInfo, Resources.Menu_ExportToSfx, Resources.ControlXExport, Resources.Menu_Configuration,
                Resources.Close, Resources.Exit);
            var roomsMenu = GetRoomsMenu(Resources.RoomScenario);

            // The file menu comes first and the rooms entries are appended after it.
            LeftMenu = new List<BaseButtonVM>() { fileMenu };
            LeftMenu.AddRange(roomsMenu);

            // Reuses the base View template and the help menu rather than building new buttons.
            RightMenu = new List<BaseButtonVM>()
            {
                _itemTemplatesDict[Resources.View], _helpMenu,
            };

            // Replaces the Add group with one button that goes through AddItem, so what gets added
            // depends on the selection at click time.
            _toolbarTemplatesDict[ToolbarCmds.Add] = new RootButtonVM(Resources.Add, new[]
                {
                    new ButtonVM(Resources.Add, MainToolbarIcons.Add, _ => AddItem())
                });

            // These entries are appended to the SubItems the base template already holds, so they
            // follow those existing items in the order written here.
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new LightButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new FakeColorsButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new AmbientLightButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_presetsComboBox);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_camerasComboBox);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new RtRenderingMenuItemTemplate(Resources.RealtimeRendering, MainToolbarIcons.RealtimeSettings, _settingsService));

            // The video button runs OpenMakeVideoDialog, which stops playback before it opens the
            // window.
            _toolbarTemplatesDict[ToolbarCmds.Visualization] = new RootButtonVM(Resources.Visualization, new BaseButtonVM[]
            {
                new ButtonVM(Resources.MakeScreenshot, MainToolbarIcons.ScreenshotLC, new CaptureSceneEngineCmd(_projectManager, mw, _settingsService)),
                new ButtonVM(Resources.MakeVideo, MainToolbarIcons.MakeVideo, new Command(OpenMakeVideoDialog))
            });

            _toolbarTemplatesDict[ToolbarCmds.Device] = new RootButtonVM(Resources.Engineering, new BaseButtonVM[]
            {
                new SignalLevelButtonVM(RoomManager),
                new SendCommandsToDevicesButtonVm(RoomManager),
            });

            // Fixes the order of the toolbar groups; UndoRedo is taken from the base dictionary
            // unchanged.
            _toolbarTemplate = new RootButtonVM("", new[]
            {
                _toolbarTemplatesDict[ToolbarCmds.Add],
                _toolbarTemplatesDict[ToolbarCmds.UndoRedo],
                _toolbarTemplatesDict[ToolbarCmds.GraphicMode],
                _toolbarTemplatesDict[ToolbarCmds.Visualization],
                _toolbarTemplatesDict[ToolbarCmds.Device],
            });
        }

        /// <summary>
        /// This room always shows the hardware signal element.
        /// </summary>
        public override Visibility HardwareSignalVisibility { get => Visibility.Visible; }

        private void OpenMakeVideoDialog()
        {
            // Playback is stopped first, so the render window opens with the player idle.
            _scenarioPlayer.Stop();
            mw.ShowRenderVideoWindow();
        }

        /// <summary>
        /// A null message is ignored. Otherwise both lists of scenario names go unchanged to the
        /// history builder, so the change is recorded there.
        /// </summary>
        [MessageReceptor(typeof(EnableDisableScenariosMessage))]
        private void EnableDisableScenarios(Tuple<IEnumerable<string>, IEnumerable<string>> obj)
        {
            if (obj == null)
                return;

            HistoryCommandBuilder.Current.ChangeEnabledScenarios(obj.Item1, obj.Item2);
        }
        protected override void LoadHotKeys()
        {
            // Light, FakeColors and Redraw are added first and then appear again through the full set
            // of base hotkeys, so they are listed twice.
            _hotKeyItems.Add(_baseHotKeys[Operation.Light]);
            _hotKeyItems.Add(_baseHotKeys[Operation.FakeColors]);
            _hotKeyItems.Add(_baseHotKeys[Operation.Redraw]);
            _hotKeyItems.AddRange(_baseHotKeys.Values);

            // Alt+K gets its own CaptureSceneEngineCmd instance, separate from the one on the
            // toolbar button.
            _hotKeyItems.Add(new Model.Services.Providers.HotKeyAccordance("ALT+K", new CaptureSceneEngineCmd(_projectManager, mw, _settingsService),
                Resources.MakeScreenshot, Visibility.Visible));
            // Space toggles play and pause of the player in the scenario editor.
            _hotKeyItems.Add(new Model.Services.Providers.HotKeyAccordance("Space", new Command(StartStopSelectedPlayingEntity),
                Resources.StartStopScenarioItem, Visibility.Visible));

            // The test engine hotkeys are added only in developing mode.
            if (AlbeDor.Global.Helper.IsDevelopingMode)
            {
                _hotKeyItems.AddRange(_testEngineHotKeys);
            }
        }

        public override void Activate()
        {
            base.Activate();
            // This is paired with the removal in Deactivate; without that removal, each
            // reactivation would attach the handler again and run it more than once.
            _selection.Changed += SelectionChanged;

            // If only-selected-luminaries mode was left on, it is turned off and the light state
            // is reset to NotDefined. That happens before the light handler is attached, so the
            // last frame is shown explicitly at the end of Activate.
            if (RoomManager.OnlySelectedLuminariesAreOn)
            {
                RoomManager.OnlySelectedLuminariesAreOn = false;
                RoomManager.LightOnOff = Light.NotDefined;
            }

            RoomManager.LightOnOffChanged += RoomManager_LightOnOffChanged;
            RoomManager.HighlightLampFirstPixel = false;

            // An empty tree gets a first item. With nothing selected, AddItem creates a new
            // scenario.
            if (_tree.TreeViewModel.ItemsSource.Count == 0)
            {
                AddItem();
            }

            _scenarioPlayer.ShowLastFrame();
        }

        public override void Deactivate()
        {
            base.Deactivate();
            _selection.Changed -= SelectionChanged;

            // Playback is stopped before the colors are reset.
            _scenarioPlayer.Stop();
            _scenarioPlayer.ResetColors();

            RoomManager.LightOnOffChanged -= RoomManager_LightOnOffChanged;
        }

        private void StartStopSelectedPlayingEntity()
        {
            // With no player view model, Space does nothing.
            if (_scenarioEditorViewModel.PlayerViewModel == null)
                return;
            _scenarioEditorViewModel.PlayerViewModel.IsPlay = !_scenarioEditorViewModel.PlayerViewModel.IsPlay;
        }

        private void RoomManager_LightOnOffChanged()
        {
            // The last frame is shown again only when the light returns to NotDefined; other light
            // states leave the view alone.
            if (RoomManager.LightOnOff == Light.NotDefined)
                _scenarioPlayer.ShowLastFrame();
        }

        private void SelectionChanged(object sender, EventArgs e)
        {
            // Selecting a camera leaves the property grid and the tree showing the previous
            // selection.
            if (_selection.Objects.FirstOrDefault() is Model.Entities.Nondrawable.Camera)
                return;

            var vm = _treeVmFactory.GetViewModel(_selection.Objects);
            _propertyGrid.SetSelection(vm, VisualAppearenceTypes.Standart);
            _tree.SelectTreeViewItems(_selection.Objects);
        }

        private void AddItem()
        {
            // Only the first selected object counts when several are selected.
            LCObject item = _selection.Objects.FirstOrDefault();

            if (item == null)
            {
                _addScenarioCmd.Execute(this);
                return;
            }

            // Each matched type gets a child one level below it; selected objects of any other
            // type add nothing.
            if (item is Scenario scen)
            {
                HistoryCommandBuilder.Current.AddScenarioTask(scen);
                return;
            }

            if (item is ScenarioTask task)
            {
                _addUnitCmd.Execute(task);
                return;
            }

            if (item is Unit unit)
            {
                _addTrackCmd.Execute(unit);
                return;
            }

            if (item is Track track)
            {
                // The new effect starts as StaticColor under this track, named through the manager
                // with an empty base name and the track id. It is recorded in history only when
                // the effect-type dialog calls back, possibly with a different effect instance.
                var effect = new StaticColor() { Parent = track };
                effect.Name = _scenarioManager.GetNewName(string.Empty, track.Id);
                mw.ShowChangeEffectType(effect, (eff) => 
                {
                    HistoryCommandBuilder.Current.AddEffect(track, eff);
                });
            }
        }
    }
}
