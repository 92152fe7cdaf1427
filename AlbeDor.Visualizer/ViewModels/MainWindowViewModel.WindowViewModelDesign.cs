/*
 * View model of the visualizer's main window. Its constructor takes services from the container
 * and uses the room manager's game room as its room. From that room it reads the window settings
 * and builds a project manager, a version control manager and an addressing manager. It then
 * initialises the graphics API through the room's GL dispatcher. Its properties raise change
 * notifications for binding, and setting FilePath also rebuilds the window title from a base title
 * captured during construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Security.AccessControl;
using System.Text.Json;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using AlbeDor.Core.Services.DrawingDataCache;
using AlbeDor.Core.Services.Importer.Converters;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.UniParams;
using HardwareManager = AlbeDor.Hardware.Equipment.HardwareManager;
using AlbeDor.Hardware.Equipment;
using AlbeDor.Hardware.Equipment.Models;
using AlbeDor.Hardware.Equipment.Settings;
using AlbeDor.Hardware.Equipment.Licensing;
using AlbeDor.Model;
using AlbeDor.Model.BackgroundTasks;
using AlbeDor.Model.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Extensions;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.Repository;
using AlbeDor.Model.Services.Repository.Repositories;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.Model.VideoMaker;
using AlbeDor.ShaderEffects.Gl;
using AlbeDor.ShaderEffects.Interfaces;
using AlbeDor.ShaderEffects.ShaderManager;
using AlbeDor.Three;
using AlbeDor.Three.Controls;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.ViewModel.Extensions;
using AlbeDor.ViewModel.Render;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Settings;
using AlbeDor.Visualizer.Services;
using ShaderEffects.GlEffects;
using Color = System.Drawing.Color;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using AlbeDor.Core.Services.Importer;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.DialogWindows.Settings.ProjectInfo;
using ShaderEffects.GlObjects;

namespace AlbeDor.Visualizer.ViewModels
{
    public class MainWindowViewModel : WindowViewModel
    {

        private readonly IFileService _fileService;

        private readonly ILogicalTreeService _logicalTreeService;
        private readonly ILayerManager _layerManager;
        private readonly ScenarioManager _scenarioManager;
        private readonly RoomManager _roomManager;
        private ProjectManager _projectManager;

        bool _showPredefinedDocks;


        private string _filePath = "";
        /// <summary>
        /// The setter notifies first and then refreshes Title. A null path leaves the title as it
        /// was, because UpdateMainWindowTitle skips null.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                NotifyPropertyChanged();
                UpdateMainWindowTitle();
            }
        }



        /// <summary>
        /// Both type lists are filled once in the constructor by the Reflection helpers, given
        /// IMessageWindow and IWindow.
        /// </summary>
        public IEnumerable<Type> MessageBoxTypes { get; }
        public IEnumerable<Type> DialogsTypes { get; }

        public ControlSettings ControlSettings { get; }

        /// <summary>
        /// The geometry values are read from ControlSettings.MainWindow on every get and raise no
        /// notifications of their own.
        /// </summary>
        public double Width => ControlSettings.MainWindow.Width;
        public double Height => ControlSettings.MainWindow.Height;
        public double Left => ControlSettings.MainWindow.Left;
        public double Top => ControlSettings.MainWindow.Top;
        /// <summary>
        /// This only ever gives Maximized or Normal, never Minimized.
        /// </summary>
        public WindowState WindowState => ControlSettings.MainWindow.IsMaximized ? WindowState.Maximized : WindowState.Normal;

        public ISettingsService<AppSettings> AppSettings { get; }
        public ISaveLoadMeshService SaveLoadMeshService { get; }
        public IHardwareManager HardwareManager { get; }
        public IColorsMap ColorsMap { get; }
        public IAddressingManager AddressingManager { get; }
        public ColorsGridViewModel ColorsGridViewModel { get; set; }


        /// <summary>
        /// Like the other flags below, the setter notifies on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        private bool _isWindowEnabled;
        public bool IsWindowEnabled
        {
            get => _isWindowEnabled;
            set
            {
                _isWindowEnabled = value;
                NotifyPropertyChanged();
            }
        }

        private bool _isWindowClearBoundsEnabled;
        public bool IsWindowClearBoundsEnabled
        {
            get => _isWindowClearBoundsEnabled;
            set
            {
                _isWindowClearBoundsEnabled = value;
                NotifyPropertyChanged();
            }
        }

        private bool _isWindowClearBoundsDeleted;
        public bool IsWindowClearBoundsDeleted
        {
            get => _isWindowClearBoundsDeleted;
            set
            {
                _isWindowClearBoundsDeleted = value;
                NotifyPropertyChanged();
            }
        }

        private bool _isScrollBarVisible;
        public bool IsScrollBarVisible
        {
            get => _isScrollBarVisible;
            set
            {
                _isScrollBarVisible = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Both scroll bars start as Disabled until a setter changes them.
        /// </summary>
        private ScrollBarVisibility _horizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

        public ScrollBarVisibility HorizontalScollBarVisibility
        {
            get => _horizontalScrollBarVisibility;
            set
            {
                _horizontalScrollBarVisibility = value;
                NotifyPropertyChanged();
            }
        }

        private ScrollBarVisibility _verticalScrollBarVisibility = ScrollBarVisibility.Disabled;

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => _verticalScrollBarVisibility;
            set
            {
                _verticalScrollBarVisibility = value;
                NotifyPropertyChanged();
            }
        }

        VersionControlManager _vcManager;
        /// <summary>
        /// This asks the version control manager on each read, so it reflects whether the
        /// repository exists at that moment.
        /// </summary>
        public bool IsVersionControlUsed => _vcManager.IsRepoExists;
        public bool IsVersionControlOff => !IsVersionControlUsed;

        /// <summary>
        /// Returns false when the service locator has no SelectionTabVisibilitySettings, or returns
        /// an object of another type. Otherwise it returns that setting's IsAdmin flag.
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                if (ServiceLocator.GetService(typeof(SelectionTabVisibilitySettings)) is not SelectionTabVisibilitySettings setting)
                {
                    return false;
                }
                else
                {
                    return setting.IsAdmin;
                }
            }
        }

        public bool IsNotAdmin => !IsAdmin;

        private Rect? _screenRectangle;
        /// <summary>
        /// Computed from the system work area on the first read and cached after that, so later
        /// changes to the work area are not picked up.
        /// </summary>
        public Rect ScreenRectangle => _screenRectangle ??= new Rect(SystemParameters.WorkArea.Left, SystemParameters.WorkArea.Top, SystemParameters.WorkArea.Width, SystemParameters.WorkArea.Height);

        /// <summary>
        /// Holds Title as it was when the constructor ran, before any file path was added to it.
        /// </summary>
        string _baseTitle;

        /// <summary>
        /// The order of the steps matters: ViewModelRoom must be set before ControlSettings is read
        /// from it, and ControlSettings must exist before the addressing manager is built.
        /// </summary>
        public MainWindowViewModel(IFileService fileService,
            ISaveLoadMeshService saveLoadMeshService,
            RoomManager roomManager,
            IHardwareManager hardwareManager,
            ISettingsService<AppSettings> appSettings,
            ILogicalTreeService logicalTreeService,
            ILayerManager layerManager,
            IGlDispatcher glDispatcher,
            IGraphicApi glService,
            IShaderManager LcShaderManager,
            IColorsMap ColorsMap
            )
        {
            _fileService = fileService;
            _roomManager = roomManager;
            _logicalTreeService = logicalTreeService;
            _layerManager = layerManager;
            // The explicit cast throws InvalidCastException if the room manager's scenario manager
            // is some other implementation.
            _scenarioManager = (ScenarioManager)roomManager.ScenarioManager;
            _projectManager = new ProjectManager(roomManager);
            ViewModelRoom = roomManager.GameRoom;
            AppSettings = appSettings;
            MessageBoxTypes = Extensions.Reflection.GetMessageBoxTypes(typeof(IMessageWindow));
            SaveLoadMeshService = saveLoadMeshService;
            HardwareManager = hardwareManager;
            DialogsTypes = Extensions.Reflection.GetWindowsTypes(typeof(IWindow));
            // ControlSettings and the predefined docks flag both come from the same room settings
            // object.
            ControlSettings = ViewModelRoom.RoomSettings.Get<ControlSettings>();
            // Captured before UpdateMainWindowTitle can change Title, so GetMainWindowTitle always
            // starts from the original text.
            _baseTitle = Title;
            _showPredefinedDocks = ViewModelRoom.RoomSettings.Get<ControlSettings>().Dock.ShowPredefinedDocks;
            _vcManager = new VersionControlManager(ViewModelRoom, _fileService);

            ContextMenuCreator = new ContextMenuCreator();
            // This manager is created here with new, so this view model keeps its own instance.
            AddressingManager = new AddressingManager(_roomManager, glDispatcher, hardwareManager, ControlSettings);
            this.ColorsMap = ColorsMap;

            IShaderManager shaderManager = LcShaderManager;
            var roomGlDispatcher = ViewModelRoom.glDispatcher;
            var hasGlAccess = roomGlDispatcher.CheckGlAccess();
            // The graphics API is initialised through the room's GL dispatcher, with the injected
            // shader manager, so it runs wherever that dispatcher runs its work.
            ViewModelRoom.glDispatcher.Invoke(() =>
            {
                glService.InitGraphicApi(shaderManager);
            });

        }

        string GetMainWindowTitle()
        {

            // For example, with base "AlbeDor" and path "C:\a.tfp" the title is "AlbeDor -
            // C:\a.tfp"; an empty path still leaves the trailing " - ".
            return $"{_baseTitle} - {FilePath}";
        }

        /// <summary>
        /// With setNull set to true, the title goes back to the base title. Otherwise a non-null
        /// FilePath gives "base - path", and a null FilePath leaves Title as it is.
        /// </summary>
        void UpdateMainWindowTitle(bool setNull = false)
        {
            if (setNull)
            {
                Title = _baseTitle;
            }
            else if (FilePath != null)
            {
                Title = GetMainWindowTitle();
            }
        }

        /// <summary>
        /// A plain auto-property: it raises no change notification, so bindings do not see it flip.
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// The body contains no await, so it runs synchronously on the caller's thread. IsLoading
        /// is back to false before the method returns.
        /// </summary>
        public async void LoadFromCommandLine(string pathToTFP)
        {
            IsLoading = true;
            UpdateMainWindowTitle();
            IsLoading = false;
        }

        public void ApplySettingsAndPlayScenario(object scenarioVM, int fragment)
        {
        }
    }


    /// <summary>
    /// The values take the default underlying integers 0, 1 and 2, in the order they are declared.
    /// </summary>
    public enum BlockPrecipitationAccessType
    {
        HomogeneousPrecipitation,
        ConcreteScenarioPrecipitation,
        UnlockAllPrecipitation,
    }
}
