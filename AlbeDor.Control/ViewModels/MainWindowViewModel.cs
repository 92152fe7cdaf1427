/*
 * Extends the shared main window view model with scheduling and remote control. It adds a Schedule
 * block and its layout, builds this assembly's engineering room and a scheduler player room, and
 * drives a REST request receiver from the REST settings. The Modbus and REST receivers and the
 * multi-player are only stored here and handed to the player room. REST settings are read once in
 * the constructor; when they are present, their SettingChanged event re-applies and starts, or
 * stops, the receiver.
 */
using AlbeDor.Model.Services.PivotPointEditor;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Hardware.Equipment.Models.Modbus;
using AlbeDor.Model.LT;
using AlbeDor.Model.RestApi;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Rooms;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Control.ViewModels;


public class MainWindowViewModel : AlbeDor.ViewModel.MainWindowViewModel
{
    private readonly ModbusTcpSlaveReceiver _modbusReceiver;
    private readonly RestRequestReceiver _restRequestReceiver;

    protected ScheduleManager ScheduleManager { get; }

    public MainWindowViewModel(IFileService fs, ISelection selection, ILogicalTreeService logicalTreeService,
        IScenarioPlayer scenarioPlayer, ITreeVMFactory treeVmFactory, ISettingsService settingsService, IProjectManager projectManager,
        ScenarioManager scenarioManager, RasterManager rasterManager, IAddressingManager addressingManager, DocumentationManager documentationManager, ScheduleManager scheduleManager,
        ILayerManager layerManager, IRoomManager roomManager, IPivotPointEditor pivotPointEditor, IGizmoProcessor gizmoProcessor,
        IInteractionService interactionService, IEngineContextMenuService contextMenuService, ModbusTcpSlaveReceiver modbusReceiver, RestRequestReceiver restRequestReceiver,
        ISaveLoadMeshService saveLoadMeshService, MultiPlayer multiPlayer, IUpdatingService updatingService) : base(fs, selection,
        logicalTreeService, scenarioPlayer, treeVmFactory, settingsService, projectManager, scenarioManager, rasterManager, addressingManager, documentationManager, layerManager,
        roomManager, pivotPointEditor, gizmoProcessor, interactionService, contextMenuService, saveLoadMeshService, updatingService)
    {
        _modbusReceiver = modbusReceiver;
        _multiPlayer = multiPlayer;
        ScheduleManager = scheduleManager;
        // Only the graphic view and schedule blocks are active in the scheduled playback room.
        _activeBlocksAtRoom[Rooms.Player] = [BlockNames.Graphic, BlockNames.Schedule];

        // A missing section leaves _restSettings null, and InitializeRestApi below is then
        // skipped.
        var restSettings = SettingsService.GetSettings(SettingsType.REST) as RESTSettings;
        if (restSettings != null)
        {
            restSettings.SettingChanged += _restSettings_SettingChanged;
        }

        _restSettings = restSettings;

        _restRequestReceiver = restRequestReceiver;
        if (_restSettings != null)
        {
            InitializeRestApi();
        }
    }

    private void InitializeRestApi()
    {
        // Address, port and listening flag are copied from the settings on every call, so values
        // changed in settings are pushed to the receiver before Start is called.
        _restRequestReceiver.IpAddress = _restSettings.IpAddress.Value;
        _restRequestReceiver.Port = _restSettings.Port.Value;
        _restRequestReceiver.IsListening = _restSettings.Enabled.Value;

        if (_restSettings.Enabled)
        {
            _restRequestReceiver.Start();
        }
    }

    /// <summary>
    /// Any change to the REST section lands here. While Enabled is true the whole configuration is
    /// re-applied and Start is called again; otherwise the receiver is stopped.
    /// </summary>
    private void _restSettings_SettingChanged(object? sender, EventArgs e)
    {
        if (_restSettings.Enabled)
        {
            InitializeRestApi();
        }
        else
        {
            _restRequestReceiver.Stop();
        }
    }

    private readonly MultiPlayer _multiPlayer;
    private readonly RESTSettings _restSettings;

    protected override void AddEngineeringRoom(EngineeringViewModel engineering,DevicesViewModel devicesViewModel, UniversesTreeViewModel universeTree, GraphicViewModel graphicViewModel, AddressRoomSceneTreeViewModel addressLampsTree,
        PropertyGridViewModel propertyGridVM)
    {
        // Inside this namespace EngineeringRoomVM resolves to this assembly's subclass, so the
        // engineering room gets its reduced menus. Add throws if an Engineering room is already in
        // RoomDict.
        RoomDict.Add(Rooms.Engineering, new EngineeringRoomVM(GetRoom(Rooms.Engineering),
            GetRoomBlockLayouts(Rooms.Engineering), engineering, devicesViewModel, universeTree, graphicViewModel, addressLampsTree, propertyGridVM, Selection, TrySave, ProjectManager,
            LayerManager, SceneManager, _addressingManager, ScenarioManager, RoomManager, SettingsService, InteractionService, _treeVmFactory,
            ScenarioPlayer, _updatingService));
    }

    protected override void AddPlayerRoom()
    {
        // Depends on the ScheduleGroupViewModel that CreateBlocksLayoutVMs adds under the Schedule
        // key. A missing key throws, and any other view model type gives null through the as cast.
        var scheduleVm = BlocksVMs[BlockNames.Schedule] as ScheduleGroupViewModel;
        var isSfx = Global.CommandParameters.IsSfx;
        // The player room receives the schedule, the multi-player and both remote receivers, so
        // Modbus and REST input are wired into scheduled playback.
        RoomDict.Add(Rooms.Player, new SchedulerRoomVM(GetRoom(Rooms.Player),
            GetRoomBlockLayouts(Rooms.Player), Selection,
            TrySave, ProjectManager, LayerManager, SceneManager, ScenarioManager, ScheduleManager, RoomManager, scheduleVm,
            ScenarioPlayer, _multiPlayer, SettingsService, InteractionService, _modbusReceiver, _restRequestReceiver, _updatingService));
    }
    
    protected override void CreateBlocksLayoutVMs(IEnumerable<IBlock> blocks)
    {
        // The sequence is materialised once, so the base call and ToDictionary below do not
        // enumerate it twice.
        IBlock[] blocksArr = blocks as IBlock[] ?? blocks.ToArray();
        
        base.CreateBlocksLayoutVMs(blocksArr);
        // Added after the base blocks; Add throws if the base has already registered a Schedule
        // entry.
        BlocksVMs.Add(BlockNames.Schedule, 
            new ScheduleGroupViewModel(ScheduleManager, ScenarioManager, ScenarioPlayer, InteractionService, SettingsService));
        // ToDictionary throws on two blocks with the same BlockName, and the lookup below throws
        // if no block is named Schedule.
        var blocksDict = blocksArr.ToDictionary(h => h.BlockName, h => h);
        BlocksLayoutVMs.Add(BlockNames.Schedule,
            new BlockLayoutVM(Resources.Scheduler,
                blocksDict[BlocksEnum.Schedule],
                BlocksVMs[BlockNames.Schedule], BlockNames.Schedule,
                true)); 
    }
}
