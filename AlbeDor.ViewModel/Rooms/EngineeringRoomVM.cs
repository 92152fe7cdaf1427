/*
 * Builds the engineering room's menus, toolbar and hot keys, and while the room is active connects
 * the universe tree, the addressing manager, the selection, the lamp tree and the property grid
 * through events. Activate subscribes the handlers and Deactivate removes them, then stops the
 * scenario player and resets colours. A universe selection from the tree is stored in the
 * addressing manager. The SelectedUniverseObjectsChanged handler mirrors it back into the tree
 * and, when enabled, turns it into a lamp selection. The selection's Changed event then refreshes
 * the property grid, the lamp tree and the context menu. When playback starts, the LC map is
 * rebuilt from the addressing manager's objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Rooms
{
    public class EngineeringRoomVM : RoomVM
    {
        private readonly EngineeringViewModel _engineeringViewModel;
        private readonly DevicesViewModel _devicesViewModel;
        private readonly UniversesTreeViewModel _universesTree;
        private readonly GraphicViewModel _graphicViewModel;
        private readonly AddressRoomSceneTreeViewModel _lampsTree;
        private readonly ITreeVMFactory _treeVmFactory;
        private readonly PropertyGridViewModel _propertyGrid;

        private readonly IAddressingManager _addressingManager;
        private readonly ComboBoxVM _scenariosList;
        private readonly ScenarioPlayerMenuItemTemplate _playerControl;
        private readonly ScenarioManager _scenarioManager;

        /// <summary>
        /// Six dependencies are null-checked and throw ArgumentNullException. engineeringVm,
        /// devicesViewModel and scenarioManager are stored unchecked, yet Activate dereferences
        /// engineeringVm and scenarioManager. The scenario list starts empty and is filled on each
        /// Activate. The menus are composed last because ComposeToolbarMenu places _scenariosList
        /// and _playerControl, which must already exist. The IsPlayChanged subscription is made
        /// once here rather than in Activate, so it stays live whether or not the room is active.
        /// </summary>
        public EngineeringRoomVM(Room room, BlockLayoutVM[] blocksLayoutVm,
            EngineeringViewModel engineeringVm,
            DevicesViewModel devicesViewModel,
            UniversesTreeViewModel universesTree,
            GraphicViewModel graphicViewModel,
            AddressRoomSceneTreeViewModel lampsTree,
            PropertyGridViewModel propertyGrid,
            ISelection selection, Func<bool> isSave, IProjectManager projectManager,
            ILayerManager layerManager, SceneManager sceneManager,
            IAddressingManager addressingManager,
            ScenarioManager scenarioManager,
            IRoomManager roomManager, ISettingsService settingsService, IInteractionService interactionService,
            ITreeVMFactory treeVmFactory, IScenarioPlayer scenarioPlayer, IUpdatingService updatingService) :
            base(room, blocksLayoutVm, selection, isSave, projectManager, layerManager, sceneManager, roomManager, settingsService, interactionService, scenarioPlayer, updatingService)
        {
            _universesTree = universesTree ?? throw new ArgumentNullException(nameof(universesTree));
            _lampsTree = lampsTree ?? throw new ArgumentNullException(nameof(lampsTree));
            _graphicViewModel = graphicViewModel ?? throw new ArgumentNullException(nameof(graphicViewModel));
            _propertyGrid = propertyGrid ?? throw new ArgumentNullException(nameof(propertyGrid));
            _treeVmFactory = treeVmFactory ?? throw new ArgumentNullException(nameof(treeVmFactory));
            _addressingManager = addressingManager ?? throw new ArgumentNullException(nameof(addressingManager));
            _engineeringViewModel = engineeringVm;
            _devicesViewModel = devicesViewModel;
            _scenarioManager = scenarioManager;


            _scenariosList = new(Resources.Scenarios, []);
            _playerControl = new(Resources.Player, scenarioPlayer);

            scenarioPlayer.IsPlayChanged += ScenarioPlayer_IsPlayChanged;

            ComposeMenu();
            ComposeToolbarMenu();
            UpdateContextMenu();
        }

        private void ScenarioPlayer_IsPlayChanged(object sender, EventArgs e)
        {
            // Only fires the rebuild when the player reports IsPlay true; an IsPlayChanged with
            // IsPlay false, or from a sender that is not an IScenarioPlayer, does nothing.
            if (sender is IScenarioPlayer player && player.IsPlay)
                RegisterLcMap();
        }
        public override Visibility HardwareSignalVisibility => Visibility.Visible;

        /// <summary>
        /// Replaces the Tools, Scenarios, ScenarioPlayer and Device entries, and appends items to
        /// the existing GraphicMode entry. The GraphicMode, UndoRedo and SelectionFunction keys
        /// must already be in _toolbarTemplatesDict, or the indexer throws KeyNotFoundException.
        /// The list passed to the final root button fixes the order of the groups.
        /// </summary>
        private void ComposeToolbarMenu()
        {
            _toolbarTemplatesDict[ToolbarCmds.Tools] = new RootButtonVM(Resources.Support, [_isolateButtonVM]);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new LumLightStatesComboButtonVM(RoomManager, _selection));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new HighlightLampFirstPixelButtonVm(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new AmbientLightButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_presetsComboBox);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_camerasComboBox);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new RtRenderingMenuItemTemplate(Resources.RealtimeRendering,MainToolbarIcons.RealtimeSettings,_settingsService));
            _toolbarTemplatesDict[ToolbarCmds.Scenarios] = new RootButtonVM(Resources.Scenarios, [_scenariosList]);
            _toolbarTemplatesDict[ToolbarCmds.ScenarioPlayer] = new RootButtonVM(Resources.Player, [_playerControl]);
            _toolbarTemplatesDict[ToolbarCmds.Device] = new RootButtonVM(Resources.Engineering, [new SignalLevelButtonVM(RoomManager), new SendCommandsToDevicesButtonVm(RoomManager)]);

            _toolbarTemplate = new RootButtonVM("", [_toolbarTemplatesDict[ToolbarCmds.UndoRedo],
                _toolbarTemplatesDict[ToolbarCmds.SelectionFunction], _toolbarTemplatesDict[ToolbarCmds.Tools],
                _toolbarTemplatesDict[ToolbarCmds.GraphicMode], _toolbarTemplatesDict[ToolbarCmds.Scenarios],
                _toolbarTemplatesDict[ToolbarCmds.ScenarioPlayer],_toolbarTemplatesDict[ToolbarCmds.Device]]);
        }
        private void RegisterLcMap()
        {
            // Materialises every LCObject primitive into a list before handing it to RebuildLcMap,
            // so the map is built from a snapshot taken at play start.
            var lcObjectsDict = _addressingManager.GetPrimitives<LCObject>().ToList();
            _addressingManager.RebuildLcMap(lcObjectsDict);
        }

        private void ComposeContextMenu()
        {
            _contextMenuTemplate = new RootButtonVM("",
                [_contextTemplateDict[TreeContextMenuCmd.StorageSelection], _contextTemplateDict[TreeContextMenuCmd.Delete]]);
        }

        private void ComposeMenu()
        {

            // The engineering file menu includes ControlXExport, which PlayerRoomVM's list does
            // not; the entries are identified by their resource strings.
            BarButtonVM fileMenu = ConstructFileMenu([Resources.New, Resources.Menu_Open, Resources.Save, Resources.SaveAs,
                Resources.Menu_ProjectInfo, Resources.Menu_ExportToSfx, Resources.ControlXExport,Resources.Menu_Configuration, Resources.Close, Resources.Exit]);

            CheckButtonVM[] roomsMenu = GetRoomsMenu(Resources.RoomEngineering);

            LeftMenu = new() { fileMenu };
            LeftMenu.AddRange(roomsMenu);
            // The right menu reuses the shared View template and help menu rather than building
            // its own.
            RightMenu = new() { _itemTemplatesDict[Resources.View], _helpMenu };
        }

        protected override void LoadHotKeys()
        {
            // Ctrl+A selects every LCLamp primitive from mv through HistoryCommandBuilder. It is
            // added before the base hot keys, and the test keys are added only when
            // Helper.IsDevelopingMode is set.
            _hotKeyItems.Add(new HotKeyAccordance("CTRL+A",
                new Command(() => { HistoryCommandBuilder.Current.SelectObjects(mv.GetPrimitives<LCLamp>(), false); }),
                Resources.Select));
            _hotKeyItems.AddRange(_baseHotKeys.Values);
            if (Helper.IsDevelopingMode)
                _hotKeyItems.AddRange(_testEngineHotKeys);
        }
        public override void Activate()
        {
            base.Activate();
            _engineeringViewModel.AddressesViewModel.StartProjection += OnStartProjection;
            _engineeringViewModel.AddressesViewModel.StopProjection += OnStopProjection;
            _selection.Changed += SelectionChanged;
            _universesTree.SelectionChanged += UniversesTree_SelectionChanged;
            _addressingManager.SelectedUniverseObjectsChanged += SelectedUniverseObjectsChanged;
            // The scenario handler is removed before the list is refilled and re-added afterwards.
            // Deactivate never removes it, so this -= keeps it to a single subscription across
            // repeated activations. It also means setting ItemsSource and SelectItem runs no
            // handler; UpdatePlayer is called once directly instead.
            _scenariosList.SelectChange -= ScenarioListSelectChange;
            var allScenarios = _scenarioManager.GetPrimitives<Scenario>();
            _scenariosList.ItemsSource = new ObservableCollection<object>(allScenarios);
            // With no scenarios, FirstOrDefault yields null, and UpdatePlayer then hands the
            // player a null entity.
            _scenariosList.SelectItem = allScenarios.FirstOrDefault();
            UpdatePlayer();
            _scenariosList.SelectChange += ScenarioListSelectChange;

            RoomManager.LightOnOffChanged += RoomManager_LightOnOffChanged;
            // Devices are pinged only after every handler above is attached.
            _addressingManager.PingDevices();
        }
        public override void Deactivate()
        {
            base.Deactivate();
            _engineeringViewModel.AddressesViewModel.StartProjection -= OnStartProjection;
            _engineeringViewModel.AddressesViewModel.StopProjection -= OnStopProjection;
            _selection.Changed -= SelectionChanged;
            _universesTree.SelectionChanged -= UniversesTree_SelectionChanged;
            _addressingManager.SelectedUniverseObjectsChanged -= SelectedUniverseObjectsChanged;

            RoomManager.LightOnOffChanged -= RoomManager_LightOnOffChanged;
            // After unsubscribing, playback is stopped and colours are reset, so leaving the room
            // does not leave scenario colours applied.
            _scenarioPlayer.Stop(true);
            _scenarioPlayer.ResetColors();
        }

        private void RoomManager_LightOnOffChanged()
        {
            // Only the switch to Light.Off shows the player's last frame; switching on is ignored
            // here.
            if (RoomManager.LightOnOff == Light.Off)
                _scenarioPlayer.ShowLastFrame();
        }

        private void SelectionChanged(object sender, EventArgs e)
        {
            // All three updates read the same _selection.Objects, so the grid, the tree highlight
            // and the menu stay consistent with one selection.
            UpdatePropertyGrid(_selection.Objects);
            _lampsTree.SelectTreeViewItems(_selection.Objects);
            UpdateContextMenu();
        }

        /// <summary>
        /// Rebuilds the lamp tree context menu from the current selection. A cluster selection offers
        /// cluster commands first, a stored selection offers storage commands first, and anything
        /// else offers grouping first. The common items and tree commands follow in every case.
        /// </summary>
        protected virtual void UpdateContextMenu()
        {
            var template = new ObservableCollection<BaseButtonVM>();
            if (_selection.Type == SelectionType.Cluster)
            {
                template.Add(_contextTemplateDict[TreeContextMenuCmd.Cluster]);
                template.Add(new SeparatorBaseButtonVM());
                template.Add(_contextTemplateDict[TreeContextMenuCmd.StorageSelection]);
            }
            else if (_selection.Objects.Any(x => x is StoredSelection))
            {
                template.Add(_contextTemplateDict[TreeContextMenuCmd.StorageSelection]);
                template.Add(new SeparatorBaseButtonVM());
                template.Add(_contextTemplateDict[TreeContextMenuCmd.Group]);
            }
            else
            {
                template.Add(_contextTemplateDict[TreeContextMenuCmd.Group]);

                // All returns true for an empty sequence, so a selection with no LCSceneEntity
                // still gets the separator. A single entity with IsAlwaysFixed set, or with no
                // children, drops it, and Group and StorageSelection then sit next to each other.
                if (_selection.Objects.OfType<LCSceneEntity>().All(x => !x.IsAlwaysFixed && x.Children.Any()))
                    template.Add(new SeparatorBaseButtonVM());
                template.Add(_contextTemplateDict[TreeContextMenuCmd.StorageSelection]);
            }

            template.Add(_contextTemplateDict[TreeContextMenuCmd.Select]);
            template.Add(_contextTemplateDict[TreeContextMenuCmd.Hide]);
            template.Add(_contextTemplateDict[TreeContextMenuCmd.Freeze]);

            template.Add(new SeparatorBaseButtonVM());

            template.Add(new ButtonVM(Resources.ContextMenu_ExpandSelected,
                _lampsTree.TreeViewModel.ExpandSelected));
            template.Add(new ButtonVM(Resources.ContextMenu_Collapse, _lampsTree.TreeViewModel.CollapseChildren));
            template.Add(new ButtonVM(Resources.ContextMenu_CollapseToParent, _lampsTree.TreeViewModel.CollapseToParent));

            // Assigns a fresh collection each time, so the previous menu is replaced entirely
            // rather than edited.
            _lampsTree.TreeViewModel.ContextMenuVM = template;
        }

        private void UniversesTree_SelectionChanged(List<LCAddressObject> universeObjects)
        {
            // Only stores the list; the SelectedUniverseObjectsChanged handler reads
            // SelectedUniverseObjects back from the manager.
            _addressingManager.SelectedUniverseObjects = universeObjects;
        }

        private void UpdatePropertyGrid(List<LCObject> objects)
        {
            // The factory builds one view model for the whole list, and the grid shows it in the
            // Standart appearance.
            var visAppr = _treeVmFactory.GetViewModel(objects);
            _propertyGrid.SetSelection(visAppr, VisualAppearenceTypes.Standart);
        }

        private void OnStartProjection(bool isEditable)
        {
            _graphicViewModel.StartProjectioning(isEditable);
        }

        private void OnStopProjection(object sender, EventArgs e)
        {
            _graphicViewModel.StopProjectioning();
        }

        private void SelectedUniverseObjectsChanged()
        {
            var selected = _addressingManager.SelectedUniverseObjects.Cast<LCObject>().ToList();
            _universesTree.SelectTreeViewItems(selected);

            // Universe selection drives lamp selection only when ReactOnUniverseSelection is set.
            // An empty lamp list leaves the current selection as it was rather than clearing it.
            if (_engineeringViewModel.ReactOnUniverseSelection)
            {

                var lamps = GetSelectedLamps();
                if (lamps.Any())
                    _selection.Update(lamps);
            }

        }

        /// <summary>
        /// Maps the selected universe objects to lamps. An address lamp contributes its LampId, and
        /// a universe contributes every LCAddressLamp whose ParentId equals its Id. The HashSet
        /// drops a lamp selected both directly and through its universe. For example, universe 3
        /// holding address lamps for ids 10 and 11, plus a direct address lamp for 10, yields lamps
        /// 10 and 11. Lookups use "as", so unknown ids or non-lamp objects add null, which is
        /// filtered out on return.
        /// </summary>
        private List<LCLamp> GetSelectedLamps()
        {
            HashSet<LCLamp> lamps = [];

            foreach (LCAddressObject addressObject in _addressingManager.SelectedUniverseObjects)
            {
                if (addressObject is LCAddressLamp lcAddressLamp)
                {
                    lamps.Add(mv.GetLCObjectById(lcAddressLamp.LampId) as LCLamp);
                }
                else if (addressObject is LCAddressUniverse lcAddressUniverse)
                {
                    var addressLampsInUniverse = _addressingManager.GetPrimitives<LCAddressLamp>(x =>
                        x.ParentId == lcAddressUniverse.Id);
                    var topLampIds = addressLampsInUniverse.Select(x => x.LampId);

                    foreach (int lampId in topLampIds)
                    {
                        // Looks up each id through the scenario manager; only results that
                        // pattern-match as LCLamp are added.
                        if (_scenarioManager.GetLCObjectById(lampId) is LCLamp topLamp)
                            lamps.Add(topLamp);
                    }

                    addressLampsInUniverse.ForEach(x => lamps.Add(mv.GetLCObjectById(x.LampId) as LCLamp));
                }
            }

            return lamps.Where(x => x != null).ToList();
        }

        private void UpdatePlayer()
        {
            // SelectItem becomes null here when nothing is selected or the item is not an
            // IPlayingEntity, and that null is passed to the player control as is.
            var playedEntity = _scenariosList.SelectItem as IPlayingEntity;
            _playerControl.ChangeEntityToPlay(playedEntity);
        }

        private void ScenarioListSelectChange(object sender, EventArgs e)
        {
            UpdatePlayer();
        }
    }
}
