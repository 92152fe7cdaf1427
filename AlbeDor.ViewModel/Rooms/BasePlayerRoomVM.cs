/*
 * Sets up the scenario-playback room. The constructor builds toolbar groups for scenarios, the
 * player, graphics modes, visualization and device tools, then assembles them into one toolbar in
 * a fixed order. Activate fills the scenario combo box from the scenario manager, selects the
 * first scenario, hands it to the player control, and subscribes to selection and light events.
 * Deactivate stops playback, resets colors and removes those subscriptions. While the room is
 * active, choosing another scenario in the combo box re-runs UpdatePlayer, so the player follows
 * the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.ViewModel.Rooms
{
    public class BasePlayerRoomVM : RoomVM
    {
        #region protected fields

        protected readonly SignalLevelButtonVM SignalLevelButton;
        protected readonly SendCommandsToDevicesButtonVm SendCommandsToDevicesButton;
        protected readonly ButtonVM MakeVideoButton;
        protected readonly ScenarioPlayerMenuItemTemplate PlayerControl;

        protected BarButtonVM FileMenu;
        protected CheckButtonVM[] RoomsMenu;
        protected readonly ComboBoxVM ScenariosList;
        #endregion

        #region private fields

        private readonly ScenarioManager _scenarioManager;

        #endregion

        public BasePlayerRoomVM(Room room, BlockLayoutVM[] blocksLayoutVm,
            ISelection selObj,
            Func<bool> isSave, IProjectManager projectManager,
            ILayerManager layerManager, SceneManager logicalTree,
            ScenarioManager scenarioManager, IRoomManager roomManager, IScenarioPlayer scenarioPlayer,
            ISettingsService settingsService, IInteractionService interactionService, IUpdatingService updatingService)
            : base(room, blocksLayoutVm,
                  selObj, isSave, projectManager, layerManager, logicalTree, roomManager,
                  settingsService, interactionService, scenarioPlayer, updatingService)
        {
            _scenarioManager = scenarioManager;

            // The player control wraps the shared scenario player. The scenarios combo box starts
            // with an empty list and is filled in Activate.
            PlayerControl = new(AlbeDor.UI.Strings.Resources.Player, scenarioPlayer);

            _contextMenuTemplate = new RootButtonVM();
            ScenariosList = new ComboBoxVM(AlbeDor.UI.Strings.Resources.Scenarios, new List<object>());

            _toolbarTemplatesDict[ToolbarCmds.Scenarios] =
                new RootButtonVM(AlbeDor.UI.Strings.Resources.Scenarios, [ScenariosList]);
            _toolbarTemplatesDict[ToolbarCmds.ScenarioPlayer] =
                new RootButtonVM(AlbeDor.UI.Strings.Resources.Player, [PlayerControl]);

            SendCommandsToDevicesButton = new SendCommandsToDevicesButtonVm(RoomManager);
            SignalLevelButton = new SignalLevelButtonVM(RoomManager);
            _toolbarTemplatesDict[ToolbarCmds.Device] =
                new RootButtonVM(AlbeDor.UI.Strings.Resources.Engineering, [SignalLevelButton, SendCommandsToDevicesButton]);

            // GraphicMode, like UndoRedo below, is not created here, so it must already be in the
            // dictionary when this constructor runs. The player room appends its own lighting,
            // preset, camera and realtime-rendering items to it.
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new LightButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new FakeColorsButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new AmbientLightButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_presetsComboBox);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_camerasComboBox);

            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(
                new RtRenderingMenuItemTemplate(AlbeDor.UI.Strings.Resources.RealtimeRendering,
                    MainToolbarIcons.RealtimeSettings, _settingsService));

            // Playback is stopped, with lamps left switched on, before the render-video window is
            // opened.
            MakeVideoButton = new ButtonVM(AlbeDor.UI.Strings.Resources.MakeVideo, MainToolbarIcons.MakeVideo,
                _ =>
                {
                    _scenarioPlayer.Stop(switchOffLamps: false);
                    mw.ShowRenderVideoWindow();
                });

            _toolbarTemplatesDict[ToolbarCmds.Visualization] = new RootButtonVM(
                AlbeDor.UI.Strings.Resources.Visualization,
                [new ButtonVM(AlbeDor.UI.Strings.Resources.MakeScreenshot, MainToolbarIcons.ScreenshotLC,
                    new CaptureSceneEngineCmd(_projectManager, mw, _settingsService)),
                MakeVideoButton]);

            // The top-level toolbar order is fixed here; the unnamed root only groups the six
            // sections.
            _toolbarTemplate = new RootButtonVM(string.Empty,
                [_toolbarTemplatesDict[ToolbarCmds.UndoRedo],
                _toolbarTemplatesDict[ToolbarCmds.Scenarios],
                _toolbarTemplatesDict[ToolbarCmds.ScenarioPlayer],
                _toolbarTemplatesDict[ToolbarCmds.GraphicMode],
                _toolbarTemplatesDict[ToolbarCmds.Visualization],
                _toolbarTemplatesDict[ToolbarCmds.Device]]);
        }

        #region implement RoomVM

        public override System.Windows.Visibility HardwareSignalVisibility => System.Windows.Visibility.Visible;

        protected override void LoadHotKeys()
        {
            _hotKeyItems.AddRange(_baseHotKeys.Values);

            // ALT+K runs the same screenshot command as the Visualization toolbar button. Test
            // engine keys are added only in developing mode.
            _hotKeyItems.Add(new HotKeyAccordance("ALT+K", new CaptureSceneEngineCmd(_projectManager, mw, _settingsService), AlbeDor.UI.Strings.Resources.MakeScreenshot));

            if (AlbeDor.Global.Helper.IsDevelopingMode)
            {
                _hotKeyItems.AddRange(_testEngineHotKeys);
            }
        }

        public override void Activate()
        {
            base.Activate();

            // Entering the room turns off the only-selected-luminaries mode, if it was on, and
            // switches the light off.
            if (RoomManager.OnlySelectedLuminariesAreOn)
            { 
                RoomManager.OnlySelectedLuminariesAreOn = false;
                RoomManager.LightOnOff = Light.Off;
            }

            // The handler is detached while the list is refilled, so any change event raised by
            // setting ItemsSource or SelectItem is not handled; UpdatePlayer is called once
            // explicitly instead. Removing the handler before adding it also stops repeated
            // activations from subscribing twice.
            ScenariosList.SelectChange -= ScenarioListSelectChange;

            _scenarioPlayer.SwitchOffLamps();

            // With no scenarios, FirstOrDefault yields null and the player control is given a null
            // entity.
            var scenarios = _scenarioManager.GetPrimitives<Scenario>();
            ScenariosList.ItemsSource = new ObservableCollection<object>(scenarios);
            ScenariosList.SelectItem = scenarios.FirstOrDefault();
            UpdatePlayer();

            ScenariosList.SelectChange += ScenarioListSelectChange;
            RoomManager.LightOnOffChanged += RoomManager_LightOnOffChanged;
        }

        /// <summary>
        /// Whenever the light is switched off, the player redraws its last frame.
        /// </summary>
        private void RoomManager_LightOnOffChanged()
        {
            if (RoomManager.LightOnOff == Light.Off)
            {
                _scenarioPlayer.ShowLastFrame();
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            // Playback stops without switching lamps off, and the colors the player applied are
            // reset. The handlers attached in Activate are then removed.
            _scenarioPlayer.Stop(switchOffLamps: false);
            _scenarioPlayer.ResetColors();

            ScenariosList.SelectChange -= ScenarioListSelectChange;

            RoomManager.LightOnOffChanged -= RoomManager_LightOnOffChanged;
        }

        #endregion

        #region private methods

        private void UpdatePlayer()
        {
            // The as-cast gives null when nothing is selected or the selected item is not a
            // playing entity, and that null is passed on to the player control.
            var playingEntity = ScenariosList.SelectItem as IPlayingEntity;
            PlayerControl.ChangeEntityToPlay(playingEntity);
        }

        private void ScenarioListSelectChange(object sender, EventArgs e)
        {
            UpdatePlayer();
        }

        #endregion
    }
}
