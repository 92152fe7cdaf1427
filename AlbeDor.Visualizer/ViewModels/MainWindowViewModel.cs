/*
 * Adapts the shared main window view model to the visualizer, which has only a player room. The
 * engineering room is skipped, and the player room is built as a VisualizerRoomVM from the base
 * class's services plus a colors map and updating service. Changes to the room's DMX-stream flag
 * are passed on to the status bar signal indicator. The hardware signal indicator is hidden, and
 * updates depend on the Sfx command-line flag.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.ViewModel.Blocks;
using System.Windows;
using AlbeDor.ViewModel.Rooms;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.Model;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Services.PivotPointEditor;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Services.Updating;

namespace AlbeDor.Visualizer.ViewModels
{
    public class MainWindowViewModel : ViewModel.MainWindowViewModel
    {
        /// <summary>
        /// Kept for the player room's constructor, because the base class constructor does not take
        /// it.
        /// </summary>
        private readonly IColorsMap _colorsMap;
        private readonly IUpdatingService _updatingService;
        /// <summary>
        /// Set when the base class calls AddPlayerRoom, and read by the property-changed handler.
        /// </summary>
        private VisualizerRoomVM _visualizerRoom;

        public MainWindowViewModel(IFileService fs, ISelection selection, ILogicalTreeService logicalTreeService,
                                   IScenarioPlayer scenarioPlayer, ITreeVMFactory treeVmFactory, ISettingsService settingsService,
                                   IProjectManager projectManager, ScenarioManager scenarioManager,
                                   RasterManager rasterManager, IAddressingManager addressingManager, IColorsMap colorsMap,
                                   DocumentationManager documentationManager, ILayerManager layerManager,
                                   IRoomManager roomManager, IPivotPointEditor pivotPointEditor,
                                   IGizmoProcessor gizmoProcessor, IInteractionService interactionService,
                                   IEngineContextMenuService contextMenuService, ISaveLoadMeshService saveLoadMeshService, IUpdatingService updatingService)
            : base(fs, selection, logicalTreeService, scenarioPlayer, treeVmFactory, settingsService,
                   projectManager, scenarioManager, rasterManager, addressingManager, documentationManager,
                   layerManager, roomManager, pivotPointEditor, gizmoProcessor, interactionService,
                   contextMenuService, saveLoadMeshService, updatingService)
        {
            // The player room shows only the graphic block, the scene with its LED lamps.
            _activeBlocksAtRoom[Rooms.Player] = [BlockNames.Graphic];
            _colorsMap = colorsMap;
            _updatingService = updatingService;
        }

        /// <summary>
        /// Left empty so that no engineering room is created or added to RoomDict.
        /// </summary>
        protected override void AddEngineeringRoom(EngineeringViewModel engineering, 
            DevicesViewModel devicesViewModel, UniversesTreeViewModel universeTree,
            GraphicViewModel graphicViewModel, AddressRoomSceneTreeViewModel addressLampsTree, 
            PropertyGridViewModel propertyGridVM) { }

        protected override void AddPlayerRoom()
        {
            // Layouts come from the Rooms.Player configuration, which the constructor limits to
            // the graphic block.
            _visualizerRoom = new VisualizerRoomVM(GetRoom(Rooms.Player), GetRoomBlockLayouts(Rooms.Player),
                Selection, TrySave, ProjectManager, LayerManager, SceneManager, ScenarioManager,
                RoomManager, ScenarioPlayer, SettingsService, InteractionService, _addressingManager, _colorsMap, _updatingService);
            // Subscribed before the room is added to RoomDict, so the status bar follows the DMX
            // signal flag for the room's whole life.
            _visualizerRoom.PropertyChanged += _visualizerRoom_PropertyChanged;
            RoomDict.Add(Rooms.Player, _visualizerRoom);
        }

        private void _visualizerRoom_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The handler reacts only to IsDmxStreamReceived; the room's other property changes
            // are ignored.
            if (e.PropertyName == nameof(VisualizerRoomVM.IsDmxStreamReceived)) 
            {
                StatusBarViewModel.SignalOnOff = _visualizerRoom.IsDmxStreamReceived;
            }
        }

        protected override void CreateBlocksLayoutVMs(IEnumerable<IBlock> blocks)
        {
            // An existing array is reused. Any other sequence is materialized once, so the base
            // class does not enumerate a lazy source more than once.
            IBlock[] enumerableBlocks = (blocks as IBlock[]) ?? blocks.ToArray();
            base.CreateBlocksLayoutVMs(enumerableBlocks);
        }

        protected override void SetHardwareStatusAndVisibility()
        {
            // The hardware signal indicator is always collapsed, and the base class's hardware
            // status logic is not run.
            StatusBarViewModel.HardwareSignalVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This reads Global.CommandParameters, which OnStartup sets before the view model is
        /// built. When IsSfx is set, updates are turned off.
        /// </summary>
        protected override bool IsWithUpdates => !Global.CommandParameters.IsSfx;
    }
}
