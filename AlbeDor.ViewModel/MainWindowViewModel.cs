/*
 * Acts as the main window's view model. The constructor subscribes to project, application, room,
 * scene and licensing events, and fills a map of which UI blocks each room shows. CreateViewModels
 * then builds one view model per block and one RoomVM per available room. A
 * RoomManager.RoomChanged event makes ChangeRoom copy the active room's menus, toolbar and hot
 * keys into bindable properties. Project opening runs on a background task, while saving, closing
 * and progress reporting run through a shared handler that toggles IsBusy and a wait indicator.
 * After the first room switch, a one-shot timer that re-arms itself checks for updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.CommonEntities.Interfaces;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using AlbeDor.Model;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.BackgroundTasks;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Rooms;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using AlbeDor.ViewModel.Utils.CustomEventArgs;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;

namespace AlbeDor.ViewModel
{
	/// <summary>
	///     Основная viewmodel окна приложения
	/// </summary>
	public class MainWindowViewModel : Notifier, ISupportServices
	{
		/// <summary>
		/// Used only by ProcessFile, which passes a dropped path on to HandleFile.
		/// </summary>
		private readonly IFileService _fileService;

		protected readonly ITreeVMFactory _treeVmFactory;
		protected readonly IAddressingManager _addressingManager;
        private readonly RasterManager _rasterManager;
		private readonly DocumentationManager _documentationManager;
		private readonly Model.Services.PivotPointEditor.IPivotPointEditor _pivotPointEditor;
		private readonly IGizmoProcessor _gizmoProcessor;
        private readonly IEngineContextMenuService _contextMenuService;
        private readonly ISaveLoadMeshService _saveLoadMeshService;
		protected readonly IUpdatingService _updatingService;
        private IServiceContainer _serviceContainer;
		/// <summary>
		/// Filled by CreateBlocksLayoutVMs. The graphic-view members, the cursor handler and
		/// ModifierKey all index it, so they need CreateViewModels to have run first.
		/// </summary>
		protected Dictionary<BlockNames, BlockVM> BlocksVMs;
        /// <summary>
        /// Wraps each BlockVM with a title and its IBlock. GetRoomBlockLayouts and Blocks read it.
        /// </summary>
        protected Dictionary<BlockNames, BlockLayoutVM> BlocksLayoutVMs;
        /// <summary>
        /// Lists the blocks each room shows. GetRoomBlockLayouts uses it to build the layouts given
        /// to each RoomVM, and RoomVm_ShowRoomPanels uses it for ShowPanels, so one edit here
        /// changes both.
        /// </summary>
        protected readonly Dictionary<Model.Rooms.Rooms, BlockNames[]> _activeBlocksAtRoom;
        /// <summary>
        /// Holds one RoomVM per available room, built in CreateViewModels. Instance_RoomChanged
        /// indexes it by room type, so switching to a room that was not in availableRooms throws
        /// KeyNotFoundException.
        /// </summary>
        protected Dictionary<Model.Rooms.Rooms, RoomVM> RoomDict;

		/// <summary>
		/// The active room view model. It is null until the first ChangeRoom, and GetTitle and
		/// SetHardwareStatusAndVisibility both handle that null.
		/// </summary>
		private RoomVM _roomVm;
		private bool _mouseCaptured;

        private RelayCommand _modifierKeyCommand;
        private static RelayCommand _closingCommand;

		private IEnumerable<HotKeyAccordance> _hotKeyAccordances;

		private List<BaseButtonVM> _leftMenu;
		private List<BaseButtonVM> _rightMenu;
		private List<BaseButtonVM> _toolBar;

		private string _droppedFilePath;

		private bool _isBusy;
		private string _progressMessage;

		private readonly string _appVersion;

		/// <summary>
		/// The block set shown for the room whose ShowRoomPanelsClick fired last.
		/// </summary>
		private BlockNames[] _showPanels;
        private Effect _windowEffect;
        /// <summary>
        /// Backing field for ActiveLayout, which keeps at most one layout flagged IsActive.
        /// </summary>
        private IBlockLayoutViewModel activeLayout;
        private BackgroundTasksVM _backgroundTasksVM;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Validates most dependencies, wires event handlers and builds the room-to-blocks map, but
		/// creates no block or room view models. CreateViewModels must run before any room change
		/// or project start, because those handlers index BlocksVMs and RoomDict.
		/// </summary>
		public MainWindowViewModel(IFileService fs, ISelection selection, ILogicalTreeService logicalTreeService,
			IScenarioPlayer scenarioPlayer, ITreeVMFactory treeVmFactory, ISettingsService settingsService, IProjectManager projectManager,
			ScenarioManager scenarioManager, RasterManager rasterManager, IAddressingManager addressingManager, DocumentationManager documentationManager, Model.LT.ILayerManager layerManager, IRoomManager roomManager,
			Model.Services.PivotPointEditor.IPivotPointEditor pivotPointEditor, IGizmoProcessor gizmoProcessor, IInteractionService interactionService, 
			IEngineContextMenuService contextMenuService, ISaveLoadMeshService saveLoadMeshService, IUpdatingService updatingService)
		{
			SettingsService = settingsService ?? throw new ArgumentNullException("settingsService");
			ProjectManager = projectManager ?? throw new ArgumentNullException("projectManager");
            ScenarioManager = scenarioManager ?? throw new ArgumentNullException("scenarioManager");
            _rasterManager = rasterManager ?? throw new ArgumentNullException("rasterManager");
			_addressingManager = addressingManager ?? throw new ArgumentNullException("addressingManager");
			_documentationManager = documentationManager ?? throw new ArgumentNullException("documentationManager");
            LayerManager = layerManager ?? throw new ArgumentNullException("layerManager");
			RoomManager = roomManager ?? throw new ArgumentNullException("roomManager");
			_pivotPointEditor = pivotPointEditor ?? throw new ArgumentNullException("pivotPointEditor");
			_gizmoProcessor = gizmoProcessor ?? throw new ArgumentNullException("gizmoProcessor");
            InteractionService = interactionService ?? throw new ArgumentNullException("interactionService");
            _contextMenuService = contextMenuService ?? throw new ArgumentNullException(nameof(contextMenuService));
			_saveLoadMeshService = saveLoadMeshService ?? throw new ArgumentNullException(nameof(saveLoadMeshService));
			_updatingService = updatingService ?? throw new ArgumentNullException(nameof(updatingService));

			_fileService = fs;
			Selection = selection;
			ScenarioPlayer = scenarioPlayer;
            _treeVmFactory = treeVmFactory;

			// Starts as an empty list, so bindings see a non-null sequence before the first room
			// is activated.
			_hotKeyAccordances = new List<HotKeyAccordance>(0);

			// A project change refreshes the open menu, the title and the license tooltip.
			ProjectManager.ProjectChanged += OnProjectChanged;
			ProjectManager.ProjectSaved += OnProjectSaved;
			// Loading and saving share one handler, so both re-read the active room's left menu.
			ProjectManager.ProjectLoaded += OnProjectSaved;
			ProjectManager.ProjectSaveNotify += OnProjectSaveNotify;

			// Each load stage updates the wait indicator's status text through
			// ProgressReportHandler.
			ProjectManager.LoadProjectStageChanged += OnLoadProjectStateChanged;

			_appVersion = LCApplication.Instance.ApplicationInfo.VersionForDisplay;

			// The DoStartProject sender carries the file path to open, or null for a new project.
			LCApplication.Instance.DoStartProject += OnDoStartProject;
			LCApplication.Instance.DoSaveProject += OnDoSaveProject;
			LCApplication.Instance.ReportApplicationIsWaiting += ProgressReportHandler;
			LCApplication.Instance.ShowWaitCursor += OnShowWaitCursor;
			LCApplication.Instance.WriteStatusMessage += OnWriteStatusMessage;

			// The room switch is driven from here: Instance_RoomChanged finds the RoomVM and calls
			// ChangeRoom. Changes to whether commands are sent to devices refresh the hardware
			// signal in the status bar.
			RoomManager.RoomChanged += Instance_RoomChanged;
			RoomManager.SendCommandsToDevicesChanged += SetHardwareStatusAndVisibility;

			// The default logical tree; when an object is attached to it, OnAttachObjectChanged
			// pushes that object into the property grid.
			SceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Default);
			SceneManager.AttachObjectChanged += OnAttachObjectChanged;

            _addressingManager.LicenseChanged += AddressingManager_LicenseChanged;
			// The cast throws InvalidCastException if the settings service returns another type
			// for SettingsType.Application.
			var settings = (ApplicationSettings)SettingsService.GetSettings(SettingsType.Application);

			StatusBarViewModel = new StatusBarViewModel(settings, RoomManager, Selection);

			// Graphic appears in every room except Start and Documentation, and PropertyGrid is
			// shared by Scene, Scenario, Documentation and Engineering, so these block instances
			// move between rooms.
			_activeBlocksAtRoom = new Dictionary<Model.Rooms.Rooms, BlockNames[]>
			{
				{Model.Rooms.Rooms.Start, new BlockNames[1]},
				{
					Model.Rooms.Rooms.Scene, new[]
					{
						BlockNames.Tree,
						BlockNames.Graphic,
						BlockNames.PropertyGrid,
						BlockNames.Layers
					}
				},
                {
                    Model.Rooms.Rooms.Raster, new[]
                    {
                        BlockNames.LampsTree,
                        BlockNames.Graphic,
                        BlockNames.RasterEditor,
                        BlockNames.Layers,
                        BlockNames.RasterTree,
                    }
                },
                {
                    Model.Rooms.Rooms.Scenario, new[]
                    {
                        BlockNames.ScenarioTree,
                        BlockNames.Graphic,
                        BlockNames.ScenarioEditor,
                        BlockNames.EffectPreview,
                        BlockNames.PropertyGrid,
                        BlockNames.Layers
                    }
                },
                {
                    Model.Rooms.Rooms.Player, new[]
                    {
                        BlockNames.Graphic,
                    }
                },
				{
					Model.Rooms.Rooms.Documentation, new[]
					{
						BlockNames.ProjectReport,
						BlockNames.ReportStructure,
						BlockNames.PropertyGrid,
					}
				},
				{
					Model.Rooms.Rooms.Engineering, new[]
					{
						BlockNames.AddressLampsTree,
						BlockNames.RasterTree,
						BlockNames.DevicesTree,
						BlockNames.UniversesTree,
						BlockNames.Engineering,
						BlockNames.PropertyGrid,
						BlockNames.Graphic
					}
				},
			};
		}

		/// <summary>
		/// Translates a load stage into status text; an unrecognised stage falls back to the
		/// generic loading text. Every stage, including Complete, passes true, so the busy state
		/// stays on until the finally block of OnDoStartProject's background task clears it.
		/// </summary>
		private void OnLoadProjectStateChanged(object sender, LoadProjectStage e)
		{
			string message;
			switch (e)
			{
				case LoadProjectStage.Init:
					message = Resources.LoadingInit;
					break;
				case LoadProjectStage.Scene:
					message = Resources.LoadingScene;
					break;
				case LoadProjectStage.Raster:
					message = Resources.LoadingRaster;
					break;
				case LoadProjectStage.Scenario:
					message = Resources.LoadingScenario;
					break;
				case LoadProjectStage.Addressing:
					message = Resources.LoadingAddressing;
					break;
				case LoadProjectStage.Documentation:
					message = Resources.LoadingDocumentation;
					break;
				case LoadProjectStage.Scheduler:
					message = Resources.LoadingScheduler;
					break;
				case LoadProjectStage.Build:
					message = Resources.LoadingBuild;
					break;
                case LoadProjectStage.Complete:
					message = Resources.LoadingComplete;
					break;
				default:
					message = Resources.Loading; 
					break;
			}
			ProgressReportHandler(true, message);
		}

		/// <summary>
		/// Setting a new layout clears IsActive on the old one and sets it on the new one. Setting
		/// the same value does nothing, and null only clears. No property-change notification is
		/// raised.
		/// </summary>
		public IBlockLayoutViewModel ActiveLayout
		{
			get
			{
				return activeLayout;
			}
			set
			{
				if (activeLayout != value)
				{
					if (activeLayout != null)
						activeLayout.IsActive = false;
					activeLayout = value;
					if (activeLayout != null)
						activeLayout.IsActive = true;
				}
			}
		}

		protected IEngineContextMenuService ContextMenuService => _contextMenuService;

        protected ISaveLoadMeshService SaveLoadMeshService => _saveLoadMeshService;

        /// <summary>
        /// Created lazily with this view model as its owner, which satisfies DevExpress
        /// ISupportServices.
        /// </summary>
        public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));
		protected ISelection Selection { get; }
		protected IScenarioPlayer ScenarioPlayer { get; }
		protected ISettingsService SettingsService { get; }
		protected IProjectManager ProjectManager { get; }
        protected ScenarioManager ScenarioManager { get; }
        protected internal ILayerManager LayerManager { get; }
        protected internal SceneManager SceneManager { get; }
        protected internal IRoomManager RoomManager { get;}
		protected IInteractionService InteractionService { get; }

		/// <summary>
		/// Looked up on every read, preferring locally registered services. OnProgressReportHandler
		/// uses it to avoid showing the wait indicator while another splash screen is open.
		/// </summary>
		private ISplashScreenManagerService SplashScreenManagerService { get => ServiceContainer.GetService<ISplashScreenManagerService>(ServiceSearchMode.PreferLocal); }

		public StatusBarViewModel StatusBarViewModel { get; }

		/// <summary>
		/// Forwards each new value to the status bar so both share one instance. It raises no
		/// change notification of its own.
		/// </summary>
		public BackgroundTasksVM BackgroundTasksVM
		{
			get => _backgroundTasksVM;
			set
			{
				if (_backgroundTasksVM != value)
				{
					_backgroundTasksVM = value;
					StatusBarViewModel.BackgroundTasksVM = _backgroundTasksVM;
				}
			}
		}

        /// <summary>
        /// Returns a new collection on every read, so adding to or removing from it does not change
        /// BlocksLayoutVMs.
        /// </summary>
        public ObservableCollection<IBlockLayoutViewModel> Blocks => new ObservableCollection<IBlockLayoutViewModel>(BlocksLayoutVMs.Values);

        /// <summary>
        /// Both commands are created on first access. ModifierKeyCommand expects an InputEvent
        /// parameter, and ClosingCommand accepts the window's CancelEventArgs so it can cancel the
        /// close.
        /// </summary>
        public ICommand ModifierKeyCommand => _modifierKeyCommand ?? (_modifierKeyCommand = new RelayCommand(ModifierKey));
        public ICommand ClosingCommand => _closingCommand ?? (_closingCommand = new RelayCommand(Closing));

		#region UI bindings

		/// <summary>
		/// ChangeRoom replaces this with the active room's set, and each set raises a notification.
		/// </summary>
		public IEnumerable<HotKeyAccordance> HotKeyAccordances
		{
			get => _hotKeyAccordances;
			protected set
			{
				_hotKeyAccordances = value;
				NotifyPropertyChanged(nameof(HotKeyAccordances));
			}
		}

		public List<BaseButtonVM> LeftMenu
		{
			get => _leftMenu;
			protected set
			{
				_leftMenu = value;
				NotifyPropertyChanged(nameof(LeftMenu));
			}
		}

		public List<BaseButtonVM> RightMenu
		{
			get => _rightMenu;
			protected set
			{
				_rightMenu = value;
				NotifyPropertyChanged(nameof(RightMenu));
			}
		}

		public List<BaseButtonVM> ToolBar
		{
			get => _toolBar;
			set
			{
				_toolBar = value;
				NotifyPropertyChanged(nameof(ToolBar));
			}
		}

		/// <summary>
		/// Write-only. It shows or hides the graphic block; the cast throws if that block is
		/// missing or is not a GraphicViewModel.
		/// </summary>
		public bool IsWork
		{
			set => ((GraphicViewModel)BlocksVMs[BlockNames.Graphic]).Visible = (value) ? Visibility.Visible : Visibility.Hidden;
		}

		/// <summary>
		/// Setting a non-empty path hands it to the file service immediately. Null or empty values
		/// are stored but trigger nothing.
		/// </summary>
		public string DroppedFilePath
		{
			get => _droppedFilePath;
			set
			{
				_droppedFilePath = value;
				if (!string.IsNullOrEmpty(_droppedFilePath))
				{
					ProcessFile();
				}
			}
		}

		/// <summary>
		/// ProgressReportHandler sets this from whatever thread calls it, including the background
		/// task in OnDoStartProject.
		/// </summary>
		public bool IsBusy
		{
			get => _isBusy;
			private set
			{
				_isBusy = value;
				NotifyPropertyChanged(nameof(IsBusy));
			}
		}

		public Effect WindowEffect
		{
			get => _windowEffect;
			set
			{
				_windowEffect = value;
				NotifyPropertyChanged(nameof(WindowEffect));
			}
		}

        /// <summary>
        /// Set from the room that raised ShowRoomPanelsClick, using its entry in
        /// _activeBlocksAtRoom.
        /// </summary>
        public BlockNames[] ShowPanels
        {
            get => _showPanels;
            set
            {
                _showPanels = value;
                NotifyPropertyChanged(nameof(ShowPanels));
            }
        }

		/// <summary>
		/// Raises a notification only when the value actually changes.
		/// GraphicViewModelMouseStateChanged sets it.
		/// </summary>
		public bool MouseCaptured
		{
			get => _mouseCaptured;
			set
			{
				if (_mouseCaptured != value)
				{
					_mouseCaptured = value;
					NotifyPropertyChanged(nameof(MouseCaptured));
				}
			}
		}

		/// <summary>
		/// Rebuilt by GetTitle on every read. Instance_RoomChanged and OnProjectChanged raise the
		/// notification that makes the window re-read it.
		/// </summary>
		public string Title => GetTitle();

        /// <summary>
        /// Write-only. The 'as' cast skips the call if the graphic block has another type, but a
        /// missing key or a null BlocksVMs still throws.
        /// </summary>
        public bool IsEnginePaused
        {
            set
            {
                var graphicVM = BlocksVMs[BlockNames.Graphic] as GraphicViewModel;
                if (graphicVM != null)
                {
                    graphicVM.IsEnginePaused = value;
                }
            }
        }
		#endregion

        /// <summary>
        /// Must run once, before any room change. It records the available rooms, builds all block
        /// view models and layouts, then creates a RoomVM for each room in availableRooms. Block
        /// view models such as the graphic view and property grid are passed to several rooms, so
        /// those rooms share one instance.
        /// </summary>
        public void CreateViewModels(IEnumerable<IBlock> blocks, Model.Rooms.Rooms[] availableRooms)
        {
            // Set first because OnDoStartProject later reads AvailableRooms to validate the
            // starting room.
            RoomManager.AvailableRooms = availableRooms;

            CreateBlocksLayoutVMs(blocks);

            // Only the graphic block uses 'as'. The other casts throw InvalidCastException if an
            // override of CreateBlocksLayoutVMs supplies another type, and KeyNotFoundException if
            // a key is missing.
            var graphicVM = BlocksVMs[BlockNames.Graphic] as GraphicViewModel;
            var treeVM = (SceneTreeViewModel)BlocksVMs[BlockNames.Tree];
            var lamptreeVM = (SceneTreeViewModel)BlocksVMs[BlockNames.LampsTree];
            var lamptreeAddressVM = (AddressRoomSceneTreeViewModel)BlocksVMs[BlockNames.AddressLampsTree];
            var deviceVM = (DevicesViewModel)BlocksVMs[BlockNames.DevicesTree];
            var universeTreeVM = (UniversesTreeViewModel)BlocksVMs[BlockNames.UniversesTree];
            var scenarioTreeVM = (ScenarioTreeViewModel)BlocksVMs[BlockNames.ScenarioTree];
            var startPageVM = (StartPageViewModel)BlocksVMs[BlockNames.StartPage];
            var rasterEditorVM = (RasterEditorViewModel)BlocksVMs[BlockNames.RasterEditor];
            var rasterTreeVM = (RastersTreeViewModel)BlocksVMs[BlockNames.RasterTree];
            var engineeringVM = (EngineeringViewModel)BlocksVMs[BlockNames.Engineering];
            var docProjectVM = (ProjectReportViewModel)BlocksVMs[BlockNames.ProjectReport];
            var reportStructureVM = (ReportStructureViewModel)BlocksVMs[BlockNames.ReportStructure];
            var propertyGridVM = (PropertyGridViewModel)BlocksVMs[BlockNames.PropertyGrid];
            var scenarioEditorVM = (ScenarioEditorViewModel)BlocksVMs[BlockNames.ScenarioEditor];
            var effectPreviewVM = (EffectPreviewViewModel)BlocksVMs[BlockNames.EffectPreview];

            // Mirrors the graphic view's mouse capture into MouseCaptured for the window.
            if (graphicVM != null)
            {
                graphicVM.MouseStateChanged += GraphicViewModelMouseStateChanged;
            }
            // Recreated on every call, so calling again drops the previous RoomVMs, although their
            // subscriptions made in their constructors are not undone here.
            RoomDict = new Dictionary<Model.Rooms.Rooms, RoomVM>();

            // A room listed twice makes Dictionary.Add throw ArgumentException, and a value
            // outside the handled cases throws ArgumentOutOfRangeException.
            foreach (Model.Rooms.Rooms room in availableRooms)
            {
                switch (room)
                {
                    case Model.Rooms.Rooms.Start:
                        RoomDict.Add(Model.Rooms.Rooms.Start, new StartRoomVM(GetRoom(Model.Rooms.Rooms.Start), GetRoomBlockLayouts(Model.Rooms.Rooms.Start), startPageVM, Selection, TrySave, ProjectManager, LayerManager, SceneManager, RoomManager, SettingsService, InteractionService, ScenarioPlayer, _updatingService));
                        break;
                    case Model.Rooms.Rooms.Scene:
                        RoomDict.Add(Model.Rooms.Rooms.Scene, new SceneRoomVM(GetRoom(Model.Rooms.Rooms.Scene), GetRoomBlockLayouts(Model.Rooms.Rooms.Scene), treeVM, propertyGridVM, Selection, TrySave, ProjectManager, LayerManager, SceneManager, RoomManager, SettingsService, InteractionService, _saveLoadMeshService, _treeVmFactory, ScenarioPlayer, _updatingService));
                        break;
                    case Model.Rooms.Rooms.Scenario:
                        RoomDict.Add(Model.Rooms.Rooms.Scenario, new ScenarioRoomVM(GetRoom(Model.Rooms.Rooms.Scenario), GetRoomBlockLayouts(Model.Rooms.Rooms.Scenario), scenarioTreeVM, propertyGridVM, scenarioEditorVM, effectPreviewVM, Selection, TrySave, ProjectManager, ScenarioManager, LayerManager, SceneManager, RoomManager, ScenarioPlayer, SettingsService, InteractionService, _treeVmFactory, _updatingService));
                        break;
                    case Model.Rooms.Rooms.Raster:
                        RoomDict.Add(Model.Rooms.Rooms.Raster, new RasterRoomVM(GetRoom(Model.Rooms.Rooms.Raster), GetRoomBlockLayouts(Model.Rooms.Rooms.Raster), graphicVM, lamptreeVM, rasterTreeVM, rasterEditorVM, Selection, TrySave, ProjectManager, LayerManager, SceneManager, RoomManager, SettingsService, InteractionService, ScenarioPlayer, _rasterManager, _updatingService));
                        break;
                    // Player and Engineering go through virtual methods so a derived class can
                    // build a different RoomVM for them.
                    case Model.Rooms.Rooms.Player:
                        AddPlayerRoom();
                        break;
                    case Model.Rooms.Rooms.Engineering:
                        AddEngineeringRoom(engineeringVM, deviceVM, universeTreeVM, graphicVM, lamptreeAddressVM, propertyGridVM);
                        break;
                    case Model.Rooms.Rooms.Documentation:
                        RoomDict.Add(Model.Rooms.Rooms.Documentation, new DocumentationRoomVM(GetRoom(Model.Rooms.Rooms.Documentation), GetRoomBlockLayouts(Model.Rooms.Rooms.Documentation), docProjectVM, reportStructureVM, propertyGridVM, Selection, TrySave, ProjectManager, LayerManager, SceneManager, _documentationManager, RoomManager, SettingsService, InteractionService, ScenarioPlayer, _updatingService));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

		/// <summary>
		/// Virtual hook that registers the Engineering room. An override must still add an entry
		/// under Rooms.Engineering, or later switches to that room fail in Instance_RoomChanged.
		/// </summary>
		protected virtual void AddEngineeringRoom(EngineeringViewModel engineering, DevicesViewModel devicesViewModel,
			UniversesTreeViewModel universeTree, GraphicViewModel graphicViewModel,  AddressRoomSceneTreeViewModel addressLampsTree, PropertyGridViewModel propertyGridVM)
		{
			RoomDict.Add(Model.Rooms.Rooms.Engineering, new EngineeringRoomVM(GetRoom(Model.Rooms.Rooms.Engineering), GetRoomBlockLayouts(Model.Rooms.Rooms.Engineering), engineering, devicesViewModel, universeTree, graphicViewModel, addressLampsTree, propertyGridVM, 
				Selection, TrySave, ProjectManager, LayerManager, SceneManager, _addressingManager, ScenarioManager, RoomManager, SettingsService, InteractionService, _treeVmFactory, ScenarioPlayer, _updatingService));
		}

        /// <summary>
        /// Virtual hook that registers the Player room. It has the same rule as AddEngineeringRoom:
        /// it must add under Rooms.Player.
        /// </summary>
        protected virtual void AddPlayerRoom()
        {
            RoomDict.Add(Model.Rooms.Rooms.Player, new PlayerRoomVM(GetRoom(Model.Rooms.Rooms.Player), GetRoomBlockLayouts(Model.Rooms.Rooms.Player), Selection, TrySave, ProjectManager, LayerManager, SceneManager, 
                ScenarioManager, RoomManager, ScenarioPlayer, SettingsService, InteractionService, _updatingService));
        }

        private void GraphicViewModelMouseStateChanged(object sender, bool e)
		{
			MouseCaptured = e;
		}

		/// <summary>
		/// Builds the title from the application name and version, prefixed by the project name
		/// when there is one. For example, project "Hall" in the Scenario room with 512 licensed
		/// DMX channels gives "Hall - {app} {version} | {licensed label} 512".
		/// </summary>
		private string GetTitle()
		{
			string result = $"{Global.Helper.ApplicationName} {_appVersion}";

			result = string.IsNullOrEmpty(ProjectManager.ProjectName) ? result : $"{ProjectManager.ProjectName} - {result}";

			// The licensed DMX count is appended only in the Scenario, Player and Engineering
			// rooms, and only when it is above zero.
			if (_roomVm?.Model.Type is Model.Rooms.Rooms.Scenario or Model.Rooms.Rooms.Player or Model.Rooms.Rooms.Engineering)
			{
				uint dmxCount = _addressingManager.LicensedDmxCount;
				if (dmxCount > 0)
				{
					result = $"{result} | {Resources.LicensedDmxCount} {dmxCount}";
				}
			}

            // Developing mode prefixes "(!) " so such builds are visibly marked.
            if (Global.Helper.IsDevelopingMode)
            {
                result =  $"(!) {result}";
            }

            return result;
		}

		protected Room GetRoom(Model.Rooms.Rooms type)
		{
			return RoomManager.GetRoom(type);
		}

		/// <summary>
		/// Synchronous save used by OnDoStartProject and Closing, and passed as a delegate to every
		/// RoomVM. It returns false only when an exception was caught; the progress indicator is
		/// always turned off in finally.
		/// </summary>
		protected bool TrySave()
		{
			bool result = false;
			try
			{
				ProgressReportHandler(true, Resources.Saving);
				if (ProjectManager.IsProjectWasSaved() == false)
				{
					// If the project was never saved, the save window is opened instead. Execution
					// then continues to the success path, so the result is true once that call
					// returns without throwing.
					InteractionService.ShowNewSaveWindow(false);
				}
				else
				{
					ProjectManager.SaveProject();
				}
				result = true;
                // After a save, the undo history is cleared and the changed flag reset, so the
                // next close or project start does not prompt again.
                RoomManager.CurrentRoom?.History.Clear();
                ProjectManager.IsProjectChanged = false;
            }
			catch(Exception e)
			{
                Logger.Error(e);
                InteractionService.ShowErrorBox(Resources.ProjectNotSave, Resources.ApplicationName);
			}
			finally
			{
				ProgressReportHandler(false, string.Empty);
			}

			return result;
		}

		/// <summary>
		/// Starts a new or existing project. If the current project can be saved, the user is asked
		/// first: Cancel or closing the box aborts, Yes saves and aborts if saving fails, and No
		/// carries on without saving.
		/// </summary>
		private void OnDoStartProject(object sender, EventArgs e)
		{
			if (ProjectManager.CurrentProject != null && ProjectManager.CanSaveProject)
			{
				var result = InteractionService.ShowInformationBox(String.Format(Resources.SaveChanges, ProjectManager.ProjectName), Resources.Save, MessageWindowButtons.YesNoCancel);
				switch (result)
				{
					case MessageWindowResult.None:
					case MessageWindowResult.Cancel:
						return;
                    case MessageWindowResult.Yes:
						if (TrySave() == false)
						{
							InteractionService.ShowErrorBox(Resources.ErrorOnSave, Resources.Error);
							return;
						}
                        break;
                }
			}
            
            // Stops the current scenario playback before the project is replaced.
            ScenarioPlayer.CloseCurrent();

			if (RoomManager.CurrentRoom == null)
			{//Если это первый запуск, то сделать корневым стартовый экран
				RoomManager.ChangeRoom(Model.Rooms.Rooms.Start);
			}

			// A null sender means an empty new project should be created; a string sender is
			// treated as a file path.
			string filename = sender as string;

			// Sets the graphic view's ViewLoaded flag before loading starts.
			var gr = BlocksVMs[BlockNames.Graphic] as GraphicViewModel;
			if (gr != null)
				gr.ViewLoaded = true;

			// Loading runs on a thread-pool thread, so the room switch is marshalled back to the
			// UI dispatcher.
			Task.Run(() =>
			{
				ProgressReportHandler(true, Resources.Loading);

                // The current project is closed before the new one is created or opened.
                ProjectManager.CloseProject();
                try
				{
					if (filename == null)
					{
						ProjectManager.CreateNewEmptyProject();
					}
					else
					{
						// A partial failure does not abort loading. It raises an error
						// notification whose action opens a box listing the failed parts.
						ProjectLoadResult projectLoadResult = ProjectManager.OpenProject(filename);
						if (projectLoadResult.Success == false)
						{
							// For example, if the scene and scenario parts fail, the detail text
							// is the header line followed by the scene label and the scenarios
							// label, each on its own line.
							StringBuilder sb = new StringBuilder();
							sb.AppendLine(Resources.ProjectLoadWithErrors);

							if (projectLoadResult.SceneManager == false)
								sb.AppendLine(Resources.Entity_Scene);

							if (projectLoadResult.RasterManager == false)
								sb.AppendLine(Resources.Block_RasterTree);

							if (projectLoadResult.ScenarioManager == false)
								sb.AppendLine(Resources.Scenarios);

							if (projectLoadResult.AddressingManager == false)
								sb.AppendLine(Resources.Addressation);

							if (projectLoadResult.DocumentManager == false)
								sb.AppendLine(Resources.Documents);

							if (projectLoadResult.SchedulerManager == false)
								sb.AppendLine(Resources.Scheduler);

							InteractionService.ShowNotification(Resources.ApplicationName, Resources.ProjectLoadWithErrors,
								() => InteractionService.ShowErrorBox(sb.ToString(), Resources.ApplicationName), NotificationType.Error);
						}
					}

					// The project's saved starting room is used only if it is available. Otherwise
					// the last available room is chosen, and LastOrDefault yields the enum's
					// default value when the list is empty.
					Model.Rooms.Rooms roomForOpening = ProjectManager.GetStartingRoom();
					if (RoomManager.AvailableRooms.Contains(roomForOpening) == false)
					{
						roomForOpening = RoomManager.AvailableRooms.LastOrDefault();
					}

                    Application.Current.Dispatcher.Invoke(() => RoomManager.ChangeRoom(roomForOpening));
				}
				catch (Exception exception)
				{
					// Any exception while opening, including one from the room switch, closes the
					// project and shows the load-failure box.
					StartProjectIsFail(exception);
				}
				finally
				{
					ProgressReportHandler(false, string.Empty);
				}
			});
		}
		
		/// <summary>
		/// Called only from OnDoStartProject's background task. It closes the project, logs the
		/// exception and shows the project-not-loaded message.
		/// </summary>
		private void StartProjectIsFail(Exception ex)
		{
			ProjectManager.CloseProject();
			Logger.Error(ex);
			InteractionService.ShowErrorBox(Resources.ProjectNotLoad, Resources.ApplicationName);
		}

		/// <summary>
		/// Every modifier event goes to the graphic view. Only Ctrl and Shift are also mirrored
		/// into the selection's hold flags, and other event types reach only the graphic view.
		/// </summary>
		private void ModifierKey(object obj)
		{
            InputEvent inputEvent = (InputEvent)obj;
            var graphicViewModel = (GraphicViewModel)BlocksVMs[BlockNames.Graphic];
            graphicViewModel.CtrlAltShift(inputEvent);
            if (inputEvent.Type == InputEventType.Ctrl)
                Selection.IsCtrlHold = inputEvent.Down;
            if (inputEvent.Type == InputEventType.Shift)
                Selection.IsShiftHold = inputEvent.Down;
        }

		/// <summary>
		/// Handles RoomManager.RoomChanged by activating the matching RoomVM, then notifies Title
		/// because its license suffix depends on the room.
		/// </summary>
		private void Instance_RoomChanged(Room room)
		{
			ChangeRoom(RoomDict[room.Type]);
			NotifyPropertyChanged(nameof(Title));
		}

		/// <summary>
		/// Swaps the active room. It deactivates the old room and activates the new one, applies
		/// the engine behaviours stored on RoomManager, copies the room's menus, hot keys and
		/// toolbar into the bound properties, and refreshes the status bar.
		/// </summary>
		protected void ChangeRoom(RoomVM newRoom)
		{
			if (_roomVm != null)
			{
				_roomVm.Deactivate();

				// The old room is unsubscribed so that only the active room can change ShowPanels.
				_roomVm.ShowRoomPanelsClick -= RoomVm_ShowRoomPanels;
			}

			_roomVm = newRoom;
			_roomVm.Activate();
			_roomVm.UpdateOpenMenu();
			_roomVm.ShowRoomPanelsClick += RoomVm_ShowRoomPanels;
			
			SceneManager.SetEngineBehaviors(RoomManager.Grid3DVisibility, RoomManager.LightOnOff, RoomManager.ViewPort, RoomManager.AmbientAndDirectionalLightOnOff);

			LeftMenu = _roomVm.LeftMenu;
			RightMenu = _roomVm.RightMenu;
			HotKeyAccordances = _roomVm.HotKeyAccordances;
			ToolBar = _roomVm.ToolBar;

			// The status bar's settings are enabled only in the Scene and Raster rooms.
			StatusBarViewModel.IsSettingsEnabled = (_roomVm?.Model?.Type == Model.Rooms.Rooms.Scene) || (_roomVm?.Model?.Type == Model.Rooms.Rooms.Raster);
			OnWriteStatusMessage(string.Empty);

			// Hardware signal visibility comes from the new room, so it is recomputed after
			// _roomVm changes.
			SetHardwareStatusAndVisibility();

			// InitUpdates acts only on its first call, so the update timer starts with the first
			// room switch.
			InitUpdates();
		}

		private void OnDoSaveProject(object sender, EventArgs e)
		{
            SaveProjectAsync();
		}

        /// <summary>
        /// Save triggered from the application's DoSaveProject event. Unlike TrySave, it runs
        /// SaveProject on a worker task and awaits it, passes true to the new-save window, and does
        /// not reset IsProjectChanged. Exceptions from the awaited task are caught here because the
        /// await rethrows them.
        /// </summary>
        private async void SaveProjectAsync()
        {
            try
            {
                ProgressReportHandler(true, Resources.Saving);
                if (ProjectManager.IsProjectWasSaved() == false)
                {
                    InteractionService.ShowNewSaveWindow(true);
                }
                else
                {
                    await Task.Factory.StartNew(() => ProjectManager.SaveProject());
                }
                RoomManager.CurrentRoom?.History.Clear();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                InteractionService.ShowErrorBox(Resources.ProjectNotSave, Resources.ApplicationName);
            }
            finally
            {
                ProgressReportHandler(false, string.Empty);
            }
        }

        /// <summary>
        /// Shows the blocks listed for the room that raised the click. A sender that is not a
        /// RoomVM is ignored.
        /// </summary>
        private void RoomVm_ShowRoomPanels(object sender, EventArgs e)
        {
            var vm = sender as RoomVM;
            if (vm != null)
                ShowPanels = _activeBlocksAtRoom[vm.Model.Type];
        }

        /// <summary>
        /// Runs when the window is closing. Cancel, closing the prompt or a failed save sets
        /// CancelEventArgs.Cancel so the window stays open. Otherwise the project is closed, the
        /// room layout and application settings are saved, and the configured after-close program
        /// is started if its file exists.
        /// </summary>
        private void Closing(object obj)
        {
            if (ProjectManager.CanSaveProject)
            {
                var result = InteractionService.ShowInformationBox(String.Format(Resources.SaveChanges, ProjectManager.ProjectName), Resources.Save, MessageWindowButtons.YesNoCancel);
                switch (result)
                {
                    case MessageWindowResult.None:
                    case MessageWindowResult.Cancel:
                        // Cancellation only works when the command parameter is the window's
                        // CancelEventArgs; any other parameter just returns.
                        if (obj is CancelEventArgs args)
                        {
                            args.Cancel = true;
                        }
                        return;
                    case MessageWindowResult.Yes:
						if (TrySave() == false)
						{
							if (obj is CancelEventArgs cancelArgs)
							{
								cancelArgs.Cancel = true;
							}
							return;
						}
                        break;
                }
            }
            ProjectManager.CloseProject();

            RoomManager.CurrentRoom?.SaveLayout();

            SettingsService.Save(SettingsType.Application);

            if (String.IsNullOrEmpty(LCApplication.Instance.ApplicationInfo.RunAfterClosePath) == false && File.Exists(LCApplication.Instance.ApplicationInfo.RunAfterClosePath))
            {
                Process.Start(new ProcessStartInfo(LCApplication.Instance.ApplicationInfo.RunAfterClosePath));
            }
        }

        #region Создание BalloonForm'ов

        /// <summary>
        /// Virtual, so a derived class can supply other blocks, but CreateViewModels casts each
        /// entry to a specific type, so the keys and types must stay compatible. Each BlockVM is
        /// built once and wrapped in one BlockLayoutVM.
        /// </summary>
        protected virtual void CreateBlocksLayoutVMs(IEnumerable<IBlock> blocks)
        {
            // Duplicate block names in the input throw ArgumentException here. A block missing
            // from the input throws KeyNotFoundException when the layouts are built below.
            var blocksDictionary = blocks.ToDictionary(h => h.BlockName, h => h);

			// The graphic view is created separately so its object-under-cursor event can be wired
			// to the status bar before it is stored.
			var gr = new GraphicViewModel(Selection, SettingsService, LayerManager, SceneManager, _rasterManager, _addressingManager, RoomManager, ProjectManager, _gizmoProcessor, _contextMenuService, InteractionService);
            //Прибиваем гвоздями следующую базу подписок
            gr.SceneObjectIsUnderCursor += StatusBarViewModel.GraphicViewModel_SceneObjectIsUnderCursor;

            var layersTreeVM = new LayersTreeViewModel(Selection, SceneManager, InteractionService, RoomManager, LayerManager);

            // Tree and LampsTree are two SceneTreeViewModel instances that differ only in the room
            // passed to them, Scene or Raster.
            BlocksVMs = new Dictionary<BlockNames, BlockVM>
            {
                { BlockNames.StartPage, new StartPageViewModel(SettingsService, ProjectManager, InteractionService) },
                { BlockNames.Tree, new SceneTreeViewModel(Selection, SceneManager, InteractionService, RoomManager, RoomManager.GetRoom(Model.Rooms.Rooms.Scene)) },
                { BlockNames.LampsTree, new SceneTreeViewModel(Selection, SceneManager, InteractionService, RoomManager, RoomManager.GetRoom(Model.Rooms.Rooms.Raster)) },
                { BlockNames.DevicesTree, new DevicesViewModel(_addressingManager, InteractionService, ScenarioPlayer, _treeVmFactory) },
                { BlockNames.RasterTree, new RastersTreeViewModel(Selection, InteractionService, _rasterManager) },
                { BlockNames.ScenarioTree, new ScenarioTreeViewModel(Selection, ScenarioManager, ScenarioPlayer, InteractionService, ProjectManager, RoomManager) },
                { BlockNames.Graphic, gr },
                { BlockNames.PropertyGrid, new PropertyGridViewModel() },
                { BlockNames.ScenarioEditor, new ScenarioEditorViewModel(ScenarioPlayer, ScenarioManager, Selection) },
                { BlockNames.EffectPreview, new EffectPreviewViewModel(ScenarioPlayer, ScenarioManager, Selection, _rasterManager) },
                { BlockNames.RasterEditor, new RasterEditorViewModel(Selection, SceneManager, _rasterManager, _treeVmFactory, InteractionService) },
                { BlockNames.Layers, layersTreeVM},
                {BlockNames.PivotPointEditor, new PivotPointEditorViewModel(_pivotPointEditor, Selection, _gizmoProcessor, RoomManager, SceneManager) },
                { BlockNames.Engineering, new EngineeringViewModel(SceneManager, _addressingManager, Selection, _treeVmFactory, InteractionService) },
				{ BlockNames.ProjectReport, new ProjectReportViewModel(_documentationManager, InteractionService) },
				{ BlockNames.ReportStructure, new ReportStructureViewModel(_documentationManager, ProjectManager, Selection) },
				{ BlockNames.UniversesTree, new UniversesTreeViewModel(Selection, _addressingManager, InteractionService)},
				{ BlockNames.AddressLampsTree, new AddressRoomSceneTreeViewModel(Selection, SceneManager, _addressingManager, InteractionService, RoomManager, ScenarioPlayer, RoomManager.GetRoom(Model.Rooms.Rooms.Engineering)) }
            };

            // Looks up IBlocks by BlocksEnum while the view models are keyed by BlockNames, so
            // each pair of names must stay in step. The Graphic layout is the only one with
            // AllowClose set to false. PivotPointEditor is not in any room's list in
            // _activeBlocksAtRoom, so it is reachable only through Blocks.
            BlocksLayoutVMs = new Dictionary<BlockNames, BlockLayoutVM>
            {
                { BlockNames.StartPage, new BlockLayoutVM(Resources.Block_StartPage, blocksDictionary[BlocksEnum.StartPage], BlocksVMs[BlockNames.StartPage], BlockNames.StartPage, false) },
                { BlockNames.Tree, new BlockLayoutVM(Resources.Block_Tree, blocksDictionary[BlocksEnum.SceneTree], BlocksVMs[BlockNames.Tree], BlockNames.Tree, true) },
                { BlockNames.LampsTree, new BlockLayoutVM(Resources.Block_Tree, blocksDictionary[BlocksEnum.LampsTree], BlocksVMs[BlockNames.LampsTree], BlockNames.LampsTree, true)},
				{ BlockNames.DevicesTree, new BlockLayoutVM(Resources.Block_Devices, blocksDictionary[BlocksEnum.DevicesTree], BlocksVMs[BlockNames.DevicesTree], BlockNames.DevicesTree, true) },
                { BlockNames.RasterTree, new BlockLayoutVM(Resources.Block_RasterTree, blocksDictionary[BlocksEnum.RastersTree], BlocksVMs[BlockNames.RasterTree], BlockNames.RasterTree, true) },
                { BlockNames.ScenarioTree, new BlockLayoutVM(Resources.Scenarios, blocksDictionary[BlocksEnum.ScenarioTree], BlocksVMs[BlockNames.ScenarioTree], BlockNames.ScenarioTree, true) },
                { BlockNames.Graphic, new BlockLayoutVM(Resources.Block_GraphicsViewer, blocksDictionary[BlocksEnum.Graphic], BlocksVMs[BlockNames.Graphic], BlockNames.Graphic, true) {AllowClose = false} },
                { BlockNames.PropertyGrid, new BlockLayoutVM(Resources.Block_Properties, blocksDictionary[BlocksEnum.PropertyGrid], BlocksVMs[BlockNames.PropertyGrid], BlockNames.PropertyGrid, true) },
                { BlockNames.ScenarioEditor, new BlockLayoutVM(Resources.Block_Timeline, blocksDictionary[BlocksEnum.ScenarioEditor], BlocksVMs[BlockNames.ScenarioEditor], BlockNames.ScenarioEditor, true) },
                { BlockNames.EffectPreview, new BlockLayoutVM(Resources.Preview, blocksDictionary[BlocksEnum.EffectPreview], BlocksVMs[BlockNames.EffectPreview], BlockNames.EffectPreview, true) },
                { BlockNames.RasterEditor, new BlockLayoutVM(Resources.Block_RasterEditor, blocksDictionary[BlocksEnum.RasterEditor], BlocksVMs[BlockNames.RasterEditor], BlockNames.RasterEditor, true) },
                { BlockNames.Layers,  new BlockLayoutVM(Resources.Block_Layers, blocksDictionary[BlocksEnum.Layers], BlocksVMs[BlockNames.Layers], BlockNames.Layers, true)},
                {BlockNames.PivotPointEditor, new BlockLayoutVM(Resources.Block_PivotPointEditor, blocksDictionary[BlocksEnum.PivotPointEditor], BlocksVMs[BlockNames.PivotPointEditor], BlockNames.PivotPointEditor, true) },
                { BlockNames.Engineering, new BlockLayoutVM(Resources.Block_Engineering, blocksDictionary[BlocksEnum.Engineering], BlocksVMs[BlockNames.Engineering], BlockNames.Engineering, true)},
				{ BlockNames.ProjectReport, new BlockLayoutVM(Resources.Block_ProjectReport, blocksDictionary[BlocksEnum.ProjectReport], BlocksVMs[BlockNames.ProjectReport], BlockNames.ProjectReport, true)},
				{ BlockNames.ReportStructure, new BlockLayoutVM(Resources.Block_ReportStructure, blocksDictionary[BlocksEnum.ReportStructure], BlocksVMs[BlockNames.ReportStructure], BlockNames.ReportStructure, true)},
				{ BlockNames.UniversesTree, new BlockLayoutVM(Resources.Block_Universes, blocksDictionary[BlocksEnum.UniversesTree], BlocksVMs[BlockNames.UniversesTree], BlockNames.UniversesTree, true)},
				{ BlockNames.AddressLampsTree, new BlockLayoutVM(Resources.Block_Tree, blocksDictionary[BlocksEnum.AddressLampsTree], BlocksVMs[BlockNames.AddressLampsTree], BlockNames.AddressLampsTree, true)},
            };
        }

        /// <summary>
        /// Keeps the order of the room's entry in _activeBlocksAtRoom. For Scene this is Tree,
        /// Graphic, PropertyGrid and Layers. Every listed name must exist in BlocksLayoutVMs.
        /// </summary>
        protected BlockLayoutVM[] GetRoomBlockLayouts(Model.Rooms.Rooms room)
        {
            List<BlockLayoutVM> layouts = new List<BlockLayoutVM>();
            foreach (BlockNames blockName in _activeBlocksAtRoom[room])
            {
                layouts.Add(BlocksLayoutVMs[blockName]);
            }
            return layouts.ToArray();
        }


        #endregion

		private void ProcessFile()
		{
			_fileService.HandleFile(_droppedFilePath);
		}

		/// <summary>
		/// The sender must be an LCObject, or the cast throws. Its view model is shown in the
		/// property grid in attach mode.
		/// </summary>
		private void OnAttachObjectChanged(object sender, EventArgs e)
		{
			var viewModel = _treeVmFactory.GetViewModel((LCObject)sender);

			((PropertyGridViewModel)BlocksVMs[BlockNames.PropertyGrid]).SetSelection(viewModel, VisualAppearenceTypes.Attach);
		}

		/// <summary>
		/// Refreshes the open menu, the title and the license tooltip after a project change.
		/// </summary>
		private void OnProjectChanged(object sender, EventArgs e)
		{
			_roomVm?.UpdateOpenMenu();
			NotifyPropertyChanged(nameof(Title));
			ShowLicenseStatus();
		}
        
		/// <summary>
		/// Marshalled to the UI thread because saving can finish on a worker task.
		/// </summary>
		private void OnProjectSaved(object sender, EventArgs eventArgs)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				LeftMenu = _roomVm.LeftMenu;
				NotifyPropertyChanged(nameof(LeftMenu));
			});
		}

		/// <summary>
		/// Integer division truncates, so a dueTime of 150 is shown as "2" and 59 as "0".
		/// </summary>
		private void OnProjectSaveNotify(object sender, int dueTime)
		{
			var dueTimeInMinutes = (dueTime / 60).ToString();
			var message = String.Format(Resources.WarningUnsafeProject, dueTimeInMinutes);
			InteractionService.ShowNotification(Resources.ApplicationName, message, () => {}, NotificationType.Warning);
		}

		#region Progress Reporting

		/// <summary>
		/// Sets IsBusy on the calling thread, then updates the wait indicator synchronously on the
		/// UI dispatcher. This is why it can be called from background tasks.
		/// </summary>
		private void ProgressReportHandler(bool isWaiting, string message)
		{
			IsBusy = isWaiting;

			Application.Current.Dispatcher.Invoke(() => OnProgressReportHandler(message));
		}

        private SplashScreenManager _waitIndicator;

		/// <summary>
		/// Branches on IsBusy as it is when the dispatcher runs this, not on the argument passed to
		/// ProgressReportHandler.
		/// </summary>
		private void OnProgressReportHandler(string message)
		{
			if (IsBusy)
			{
                // If another splash screen from the service is not closed, nothing is changed, not
                // even the status text.
                if (SplashScreenManagerService.State != SplashScreenState.Closed)
                    return;
				((GraphicViewModel) BlocksVMs[BlockNames.Graphic]).Visible = Visibility.Hidden;

                // The wait indicator is created once and reused, so later calls only change its
                // status text and show it again.
                if (_waitIndicator == null)
                {
                    _waitIndicator = SplashScreenManager.CreateWaitIndicator(null);
                }
                _waitIndicator.ViewModel.Status = message;

                // Shown only when closed or closing, so repeated busy calls while it is already
                // visible just update the message.
                if (_waitIndicator.State == SplashScreenState.Closed || _waitIndicator.State == SplashScreenState.Closing)
                {
                    _waitIndicator.Show(Application.Current.MainWindow, WindowStartupLocation.CenterOwner, true, InputBlockMode.Owner, 700);

                    //После создания окна ожидания у него появился 1 дочерний элемент
                    _waitIndicator.SplashScreenWindow.Dispatcher.Invoke(() =>
                    {
                        //По умолчанию окно создается слишком узким, особенность DevExpress см.https://www.devexpress.com/Support/Center/Question/Details/TR369877
                        //Поэтому, изменяем ширину окна после получения первого дочернего элемента:
                        _waitIndicator.SplashScreenWindow.SizeToContent = SizeToContent.Height;
                        _waitIndicator.SplashScreenWindow.Width = 250;
                    });
                }
			}
			else
			{
                // Closes all DevExpress splash screens, not only _waitIndicator, and then shows
                // the graphic view again.
                SplashScreenManager.CloseAll();
                
                ((GraphicViewModel)BlocksVMs[BlockNames.Graphic]).Visible = Visibility.Visible;
			}
		}

		/// <summary>
		/// Sets the WPF override cursor on the UI thread, and separately gives the graphic view a
		/// Windows Forms wait cursor, because it keeps its own custom cursor.
		/// </summary>
		private void OnShowWaitCursor(bool showWaitCursor)
		{
			Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = showWaitCursor ? Cursors.Wait : null);

			// The null check only covers a stored null; a missing key or a different type still
			// throws here.
			var graphicISupportsCustomCursor = (GraphicViewModel)BlocksVMs[BlockNames.Graphic];
			if (graphicISupportsCustomCursor is null)
			{
				return;
			}
			if (showWaitCursor)
			{
				graphicISupportsCustomCursor.CustomCursor = System.Windows.Forms.Cursors.WaitCursor;
				return;
			}
			graphicISupportsCustomCursor.ResetCustomCursor();
		}

        private void OnWriteStatusMessage(string message)
        {
            StatusBarViewModel.StatusMessage = message;
        }

		#endregion

		/// <summary>
		/// Picks one tooltip in priority order: a changed license key, then a finished demo, then a
		/// started demo, and otherwise the licensed DMX count.
		/// </summary>
		private void ShowLicenseStatus()
		{
			if (_addressingManager.LicenseKeyChanged)
			{
				StatusBarViewModel.HardwareSignalTooltip = Resources.LicenseChanged;
			}
			else if (_addressingManager.IsDemoModeFinished)
			{
				StatusBarViewModel.HardwareSignalTooltip = Resources.DemoIsOver;
			}
			else
			{
				if (_addressingManager.IsDemoModeStarted)
				{
					StatusBarViewModel.HardwareSignalTooltip = Resources.DemoStarted;
				}
				else
				{
					StatusBarViewModel.HardwareSignalTooltip = $"{Resources.LicensedDmxCount} {_addressingManager.LicensedDmxCount}";
				}
			}
		}

		/// <summary>
		/// Reacts to a license change. A changed key only informs the user. A finished demo warns
		/// only if any addressed lamps exist. Outside demo mode, an unlicensed address map switches
		/// demo mode on and warns. The status bar is refreshed in every case.
		/// </summary>
		private void AddressingManager_LicenseChanged()
		{
			if (_addressingManager.LicenseKeyChanged)
			{
				InteractionService.ShowNotification(Resources.ApplicationName, Resources.LicenseChanged, () => {}, NotificationType.Information);
			}
			else if (_addressingManager.IsDemoModeFinished)
			{
				if (_addressingManager.GetPrimitives<LCAddressLamp>().Any())
				{
					InteractionService.ShowNotification(Resources.ApplicationName, Resources.DemoIsOver, () => {}, NotificationType.Warning);
				}
			}
			else if(_addressingManager.IsDemoModeStarted == false)
			{
				// Demo mode is activated only if it has not started yet, so this warning appears
				// at most once per demo period.
				if (_addressingManager.IsCurrentAddressMapLicensed() == false)
				{
					_addressingManager.ActivateDemoMode();
                    InteractionService.ShowNotification(Resources.ApplicationName, Resources.LicenseExceeded, () => { }, NotificationType.Warning);
				}

            }

			SetHardwareStatusAndVisibility();
			ShowLicenseStatus();
		}

		/// <summary>
		/// The signal is on only when the license key is unchanged, the demo has not finished and
		/// sending to devices is enabled. Visibility comes from the active room, or Hidden when
		/// there is none.
		/// </summary>
		protected virtual void SetHardwareStatusAndVisibility()
		{
			StatusBarViewModel.SignalOnOff = (!_addressingManager.LicenseKeyChanged) && 
											 (!_addressingManager.IsDemoModeFinished) && 
											 RoomManager.SendCommandsToDevices;
			StatusBarViewModel.HardwareSignalVisibility = _roomVm?.HardwareSignalVisibility ?? Visibility.Hidden;
		}

		/// <summary>
		/// Only asks RoomManager to switch. The view-model side runs in Instance_RoomChanged, which
		/// handles RoomManager.RoomChanged.
		/// </summary>
		public void SwitchToStartRoom()
		{
			RoomManager.ChangeRoom(Model.Rooms.Rooms.Start);
		}

		#region Updates

		/// <summary>
		/// Creates the timer once. It is armed only when IsWithUpdates is true, and first fires
		/// after FIRST_UPDATE_INTERVAL milliseconds; otherwise it exists but never fires.
		/// </summary>
		private void InitUpdates()
		{
			if (_updatesTimer == null)
			{
				_updatesTimer = new System.Threading.Timer(OnUpdatesTimer);
				if (IsWithUpdates)
				{
					_updatesTimer.Change(FIRST_UPDATE_INTERVAL, Timeout.Infinite);
				}
			}
		}

		/// <summary>
		/// Derived classes can override this to return false, which leaves the update timer
		/// unarmed.
		/// </summary>
		protected virtual bool IsWithUpdates => true;

		/// <summary>
		/// Runs on a thread-pool thread. Each check notifies about an available version and re-arms
		/// the one-shot timer for UPDATE_INTERVAL. Because every Change uses Timeout.Infinite,
		/// checks cannot overlap.
		/// </summary>
		private async void OnUpdatesTimer(object state)
		{
			try
			{
				var isUpdateChecked = await _updatingService.CheckForUpdates();


				if (isUpdateChecked == true)
				{
					var version = _updatingService.AvailableVersion;
					InteractionService.ShowNotification(Global.Helper.ApplicationName, string.Format(Resources.Updates_Available, version),() => { }, NotificationType.Information);
				}
				_updatesTimer.Change(UPDATE_INTERVAL, Timeout.Infinite);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Timer intervals are in milliseconds: 900000 ms is 15 minutes, and 5000 ms is 5 seconds.
		/// </summary>
		private const long UPDATE_INTERVAL = 900000L; // Проверка обновлений каждые 15 минут
		private const long FIRST_UPDATE_INTERVAL = 5000L; // И первый раз-через 5 сек после начальной загрузки
		private System.Threading.Timer _updatesTimer;


		#endregion
	}
}
