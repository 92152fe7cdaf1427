/*
 * Manages the life of the current project: creating an empty one, opening a project file, saving
 * it in place or to a new folder, and closing it. Opening loads the scene first. It then runs an
 * ordered list of manager load steps, rebuilds the addressing map, moves scenario rasters into the
 * raster manager and applies the stored project settings to the room manager, raising stage events
 * along the way. Saving writes the scene, a project-local catalogue of lamps and sensors, each
 * manager's data and the settings, then updates the recent list and stores a preview image. A
 * shared changed flag and an optional repeating timer produce save reminders, with the period
 * taken from application settings. OpenProject and Save take the same lock, so a load and a save
 * cannot overlap.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Core.Services.RepositoryManager.Manager;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using AlbeDor.Serialization;
using NLog;
using System.Drawing;
using System.Drawing.Imaging;
using System.Timers;
using AlbeDor.CommonEntities.Interfaces;
using Timer = System.Timers.Timer;


namespace AlbeDor.Model.Services.ProjectManager;
using Helper = AlbeDor.Global.Helper;

    /// <summary>
    /// Derived classes can change the load steps, the default device-command flag and the
    /// settings-changed test through the virtual members.
    /// </summary>
    public class ProjectManager : IProjectManager
    {
        /// <summary>
        /// Raised with the current project as sender after create, open and save, and with a null
        /// sender after CloseProject.
        /// </summary>
        public event EventHandler<EventArgs>? ProjectChanged;
        public event EventHandler? ProjectLoaded;
        public event EventHandler? ProjectSaved;
        /// <summary>
        /// The int is the unsaved time in seconds, summed over the reminder ticks that found the
        /// project changed.
        /// </summary>
        public event EventHandler<int>? ProjectSaveNotify;
        public event EventHandler<LoadProjectStage>? LoadProjectStageChanged;
        /// <summary>
        /// Held by OpenProject and Save, so a load and a save never run at the same time.
        /// </summary>
        private readonly object _lock = new();
        private readonly ISerializationManager _serializer;
        protected readonly SceneManager SceneManager;
        protected readonly ScenarioManager ScenarioManager;
        private readonly IScenarioPlayer _scenarioPlayer;
        protected readonly RasterManager RasterManager;
        protected readonly IAddressingManager AddressingManager;
        private readonly DocumentationManager _documentationManager;
        private readonly ILayerManager _layerManager;
        private readonly IRoomManager _roomManager;
        protected readonly ISettingsService SettingsService;
        /// <summary>
        /// Created only when Helper.IsAlbeDor is true; otherwise it stays null, and every timer use
        /// checks for that.
        /// </summary>
        private readonly Timer? _saveNotifyTimer;
        /// <summary>
        /// Volatile because OnSaveNotify reads it on the timer's thread-pool thread while UI code
        /// writes it.
        /// </summary>
        private volatile bool _isProjectChanged;
        /// <summary>
        /// Reminder period in seconds; 0 turns reminders off.
        /// </summary>
        private int _saveNotifyPeriod;
        /// <summary>
        /// Unsaved seconds reported so far; it goes back to 0 whenever the changed flag is cleared.
        /// </summary>
        private int _dueSaveTime;
        private readonly ApplicationSettings? _applicationSettings;

        public ProjectManager(ISerializationManager serializationManager, ILogicalTreeService logicalTreeService, ScenarioManager scenarioManager, IScenarioPlayer scenarioPlayer, RasterManager rasterManager, IAddressingManager addressingManager, DocumentationManager documentationManager, ILayerManager layerManager, IRoomManager roomManager, ISettingsService settingsService)
        {
            _serializer = serializationManager;
            _layerManager = layerManager;
            _roomManager = roomManager;
            // All scene work goes through the main 3D view logical tree.
            SceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Main3DViewSingleton);
            _scenarioPlayer = scenarioPlayer;
            ScenarioManager = scenarioManager;
            RasterManager = rasterManager;
            AddressingManager = addressingManager;
            _documentationManager = documentationManager;
            SettingsService = settingsService;

            if (Helper.IsAlbeDor)
            {
                // AutoReset makes the timer repeat, and a new System.Timers.Timer starts disabled;
                // StartSaveNotifyTimer replaces this interval with the period from settings.
                _saveNotifyTimer = new Timer { AutoReset = true, Interval = 300000 };
                _saveNotifyTimer.Elapsed += OnSaveNotify;
            }

            // The subscription lets a change to the auto-save period reconfigure the timer through
            // SettingChanged.
            _applicationSettings = (ApplicationSettings)SettingsService.GetSettings(SettingsType.Application);
            if (_applicationSettings != null)
            {
                _applicationSettings.SettingChanged += SettingChanged;
            }
        }

        public Project? CurrentProject { get; protected set; }
        /// <summary>
        /// Setting the same value does nothing. Otherwise the timer runs exactly while there are
        /// unsaved changes, unless the period is 0, in which case it is forced off.
        /// </summary>
        public bool IsProjectChanged
        {
            get => _isProjectChanged;
            set
            {
                if (_isProjectChanged == value)
                {
                    return;
                }

                _isProjectChanged = value;
                if (!Helper.IsAlbeDor || _saveNotifyTimer == null)
                {
                    return;
                }

                // Clearing the flag, as a save does, restarts the unsaved-time count, so the next
                // reminder reports one period again.
                if (!_isProjectChanged)
                {
                    _dueSaveTime = 0;
                }

                // With reminders off, a true value must not start the timer.
                if (_saveNotifyPeriod == 0)
                {
                    _saveNotifyTimer.Enabled = false;
                    _dueSaveTime = 0;

                    return;
                }

                _saveNotifyTimer.Enabled = value;
            }
        }

        /// <summary>
        /// Any of the project, scheduler or project rendering settings groups having unsaved edits
        /// counts as a change worth saving.
        /// </summary>
        protected virtual bool IsProjectSettingsChanged()
        {
            return SettingsService.GetSettings(SettingsType.Project).IsChanged ||
                   SettingsService.GetSettings(SettingsType.Scheduler).IsChanged ||
                   SettingsService.GetSettings(SettingsType.RenderingSettings_Project).IsChanged;
        }

        /// <inheritdoc />
        public virtual bool CanSaveProject => CurrentProject != null && (IsProjectChanged || IsProjectSettingsChanged());

        /// <summary>
        /// Название текущего проекта.
        /// </summary>
        public string? ProjectName => CurrentProject?.Name;

        /// <summary>
        /// Путь к папке с текущим проектом.
        /// </summary>
        public string? ProjectPath => CurrentProject?.Path;

        /// <summary>
        /// Путь к папке с текущими настройками проекта.
        /// </summary>
        public string? ProjectSettingsPath => CurrentProject?.SettingsPath;

        /// <summary>
        /// Путь к папке сохранения временных файлов проекта.
        /// </summary>
        public string? TempProjectPath => CurrentProject?.TempPath;
        /// <summary>
        /// When no project is open, the scene size is 1000 by 1000.
        /// </summary>
        public int SceneWidth => CurrentProject?.SceneWidth ?? 1000;
        public int SceneLength => CurrentProject?.SceneLength ?? 1000;

        /// <summary>
        /// An unsaved project has no folder of its own, so its temporary folder is returned
        /// instead.
        /// </summary>
        public string? GetProjectPath()
        {
            if(!string.IsNullOrEmpty(ProjectPath))
            {
                return ProjectPath;
            }
            return TempProjectPath;
        }

        /// <summary>
        /// Used by both CreateNewEmptyProject and LoadProjectSettings; derived classes override it
        /// to turn device commands on by default.
        /// </summary>
        protected virtual bool DefaultSendCommandsToDevices
        {
            get => false;

        }
        /// <summary>
        /// The extension check is case-sensitive, so an existing file ending in ".LCDZ" is
        /// rejected.
        /// </summary>
        public bool CanOpenFile(string fullName)
        {
            if (string.IsNullOrEmpty(fullName) || !File.Exists(fullName))
            {
                return false;
            }

            return fullName.EndsWith(".lcd") || fullName.EndsWith(".lcdz");
        }
        /// <inheritdoc />
        public ProjectLoadResult OpenProject(string fullName)
        {
            // Open logs load errors and reports them in the result, so the recent list and
            // ProjectLoaded still follow a failed load. Only the FileNotFoundException for a
            // missing file escapes, and it skips both.
            lock (_lock)
            {
                ProjectLoadResult result = Open(fullName);
                SaveRecentSettings(fullName);

                ProjectLoaded?.Invoke(this, EventArgs.Empty);
                return result;
            }
        }
        /// <inheritdoc />
        public void CreateNewEmptyProject()
        {
            // The new project gets paths from UpdatePaths with no directory, and its settings path
            // after that.
            CurrentProject = SceneManager.CreateNewEmptyProject();
            CurrentProject.UpdatePaths(null, SettingsService, _serializer);
            CurrentProject.UpdateProjectSettingsPath(SettingsService);

            // The finally block pairs StartTransformation with EndTransformation even if a setup
            // step throws.
            SceneManager.StartTransformation();
            try
            {
                ProjectSettings projectSettings = (ProjectSettings)SettingsService.GetSettings(SettingsType.Project);
                 // The room values below are read after the reset. The viewport layout comes from
                 // the application default, not from project settings.
                 SettingsService.ResetAllProjectSettings();

                 _roomManager.ViewPort = (CommonEntities.Enums.ViewportsLayoutType)_applicationSettings!.DefaultViewPortLayout.Value;
                _roomManager.AmbientAndDirectionalLightOnOff = (AmbientAndDirectionalLight)projectSettings.AmbientAndDirectionalLightOnOff.Value;
                _roomManager.LightOnOff = (Light)projectSettings.LightOnOff.Value;
                _roomManager.Grid3DVisibility = projectSettings.Grid3DVisibility.Value;
                _roomManager.SignalLevel = projectSettings.SignalLevel.Value;
                 _roomManager.SendCommandsToDevices = DefaultSendCommandsToDevices;
                 // Marks the reset and the assignments above as unchanged, so CanSaveProject is
                 // false for a fresh project until the user edits it.
                 SettingsService.SetAllSettingsAsUnchanged();

                SceneManager.RestoreDefaultViewportSettings();

                 _layerManager.CreateDefaultLayer(SceneManager);
                 _documentationManager.CreateDefaultDocumentationObjects();

                ProjectChanged?.Invoke(CurrentProject, EventArgs.Empty);

            }
            finally
            {
                SceneManager.EndTransformation();
            }

            // Runs after EndTransformation, so reminders are configured only once the scene is
            // settled.
            StartSaveNotifyTimer();
        }

        /// <summary>
        /// Returns Start when no project is open; otherwise it returns the room stored in project
        /// settings. For example, with a stored value of 9 and five enum members, the result is the
        /// member with value 1.
        /// </summary>
        public virtual Rooms.Rooms GetStartingRoom() 
        {
            if (CurrentProject == null)
            {
                return Rooms.Rooms.Start;
            }
            var roomType = CurrentProject.ProjectSettings.RoomType.Value;
            var rooms = Enum.GetValues(typeof(Rooms.Rooms));
            // Stored room values past the last enum index fall back to index 1. Start (0, no
            // room of a project) becomes Scene.
            var room = (Rooms.Rooms)(roomType > rooms.Length - 1 ? 1 : roomType);
            if (room == Rooms.Rooms.Start) 
            { 
                room = Rooms.Rooms.Scene; 
            }
            return room;
        }

        /// <inheritdoc />
        public void SaveProject(bool saveAs = false)
        {
            // Save returns without writing when ProjectPath is empty; the flag is still cleared
            // and both events are raised.
            Save(ProjectPath, ProjectSettingsPath, saveAs);
            IsProjectChanged = false;
            ProjectChanged?.Invoke(CurrentProject, EventArgs.Empty);
            ProjectSaved?.Invoke(null, EventArgs.Empty);
        }
        /// <summary>
        /// Save As: this assigns a project id on the first save and copies the resource folder into
        /// the new location. The project paths are changed before the save, and the old temporary
        /// folder is deleted afterwards. A failed resource copy is logged and rethrown, so the save
        /// does not go ahead.
        /// </summary>
        public void SaveProject(string directoryPath, string projectName)
        {
            // A blank or whitespace name keeps the current project name.
            if (!string.IsNullOrWhiteSpace(projectName))
            {
                CurrentProject.Name = projectName;
            }

            bool projectHasNoId = CurrentProject.ProjectId == Guid.Empty;
            // Captured before UpdatePaths, so the folder deleted at the end is the temporary
            // folder that was in use before this call.
            string temporarySaveDirectory = TempProjectPath;

            if (projectHasNoId)
                CurrentProject.ProjectId = Guid.NewGuid();

            bool differentProjectPath = false;
            // Saving into the current folder skips the resource copy and saves with saveAs false.
            if (directoryPath != CurrentProject.Path)
            {
                differentProjectPath = true;
                try
                {
                    // Resources come from the saved folder or, for an unsaved project, from the
                    // temporary folder.
                    LCFileManager.DirectoryCopy(
                        LCFileManager.GetResourceFolderPath(GetProjectPath()), 
                        LCFileManager.GetResourceFolderPath(directoryPath), 
                        true);
                }
                catch (Exception e)
                {
                    LogManager.GetCurrentClassLogger().Error(e.Message);
                    // Resetting a newly assigned id keeps IsProjectWasSaved false after a failed
                    // first Save As.
                    if (projectHasNoId)
                        CurrentProject.ProjectId = Guid.Empty;
                    throw;
                }
            }

            CurrentProject.UpdatePaths(directoryPath, SettingsService, _serializer);
            // The paths already point at the new folder here, so SaveProject writes there.
            SaveProject(differentProjectPath);
            CurrentProject.UpdateProjectSettingsPath(SettingsService);

            // The old temporary folder is deleted even when the save targeted the current folder.
            LCFileManager.DeleteDirectory(temporarySaveDirectory);
            IsProjectChanged = false;
        }

        /// <summary>
        /// The timer and the scenario player stop first, so no reminder or playback runs while
        /// objects are removed. The scene objects go last, after the managers that hold references
        /// to them, and ProjectChanged then reports a null sender.
        /// </summary>
        public virtual void CloseProject()
        {
            
            _saveNotifyTimer?.Stop();
            _scenarioPlayer.Stop(true);
            RasterManager.RemoveAllObjects();
            ScenarioManager.RemoveAllObjects();
            AddressingManager.RemoveAllObjects();
            _documentationManager.RemoveAllObjects();
            _layerManager.Reset();
            _roomManager.CurrentRoom?.History.Clear();

            // Clears cached repository items and the unzip folder, so the next project does not
            // reuse the old files.
            LCApplication.Instance.RepositoryItemLoader.ClearCache();
            LCFileManager.DeleteDirectory(LCFileManager.TempUnZipFolderPath);

            SceneManager.RemoveAllObjects();

            CurrentProject = null;

            ProjectChanged?.Invoke(null, EventArgs.Empty);
        }
        /// <inheritdoc />
        public bool IsProjectWasSaved()
        {
            // A project gets a non-empty id only on its first Save As, so this separates projects
            // that have been saved from new ones.
            return CurrentProject is { ProjectId: {} guid } && guid != Guid.Empty;
        }
        /// <summary>
        /// Returns false when there are no project rendering settings or the capture yields no
        /// bitmap. It still returns true when writing the PNG throws, because that error is only
        /// logged.
        /// </summary>
        public bool MakeAndSaveScreenCapture(string fileName, int imageWidth, int imageHeight)
        {
            RenderingSettings_Project? s = SettingsService.GetSettings(SettingsType.RenderingSettings_Project) as RenderingSettings_Project;
            if (s == null)
            {
                return false;
            }
            using Bitmap? bitm = SceneManager.MakeScreenCapture(imageWidth, imageHeight, 3000);
            if (bitm == null)
            {
                return false;
            }
            try
            {
                string folder = LCFileManager.GetVisualizationFolderPath(GetProjectPath());
                string fs = Path.Combine(folder, fileName);
                LCFileManager.CreateIfNotExist(folder, FileAttributes.Directory);
                bitm.Save(fs, ImageFormat.Png);
            }
            catch
            {
                LogManager.GetCurrentClassLogger().Error("Error while saving scene capture bitmap!");
            }
            return true;
        }
        /// <summary>
        /// Reacts only to a change of AutoSavePeriod; other application setting changes leave the
        /// timer alone.
        /// </summary>
        private void SettingChanged(object? sender, EventArgs e)
        {
            if (_saveNotifyPeriod != (int)_applicationSettings!.AutoSavePeriod)
            {
                _saveNotifyPeriod = (int)_applicationSettings.AutoSavePeriod;
                StartSaveNotifyTimer();
            }
        }
        /// <summary>
        /// StartTransformation is opened here and closed in Open's finally block. A failed scene
        /// load is only logged, and CurrentProject is still taken from the scene manager and given
        /// its paths.
        /// </summary>
        protected bool OpenScene(string fullName, bool isNewProjectFormat)
        {
            SceneManager.RestoreDefaultViewportSettings();
            SceneManager.StartTransformation();
            bool isLoaded = SceneManager.LoadSceneObjects(fullName, isNewProjectFormat);
            if (!isLoaded)
            {
                LogManager.GetCurrentClassLogger().Error($"Failed to load scene '{fullName}'.");
            }

            CurrentProject = SceneManager.CurrentProject;
            CurrentProject.UpdatePaths(Path.GetDirectoryName(fullName), SettingsService, _serializer);
            CurrentProject.UpdateProjectSettingsPath(SettingsService);

            return isLoaded;
        }
        /// <summary>
        /// The order matters. Scenarios receive the rasters already loaded, and addressing receives
        /// the lamps from the loaded scene. Each SetResult stores that step's success flag in its
        /// own field of ProjectLoadResult.
        /// </summary>
        protected virtual List<LoadManagerFuncItem> GetLoadActionItems(bool isNewProjectFormat)
        {
            return
            [
                new LoadManagerFuncItem
                {
                    LoadFunction = () => RasterManager.Load(ProjectPath, isNewProjectFormat),
                    ManagerName = "Raster Manager",
                    SetResult = (r, b) => r.RasterManager = b,
                    LoadProjectStage = LoadProjectStage.Raster
                },
                new LoadManagerFuncItem
                {
                    LoadFunction = () => ScenarioManager.LoadScenarios(ProjectPath, CurrentProject!.ScenarioNames, RasterManager.GetPrimitives<Raster>().ToList(), isNewProjectFormat),
                    ManagerName = "Scenario Manager",
                    SetResult = (r, b) => r.ScenarioManager = b,
                    LoadProjectStage = LoadProjectStage.Scenario
                },
                new LoadManagerFuncItem
                {
                    LoadFunction = () => AddressingManager.Load(ProjectPath, SceneManager.GetPrimitives<LCLamp>().ToList(), isNewProjectFormat),
                    ManagerName = "Addressing Manager",
                    SetResult = (r, b) => r.AddressingManager = b,
                    LoadProjectStage = LoadProjectStage.Addressing
                },
                new LoadManagerFuncItem
                {
                    LoadFunction = () => _documentationManager.Load(ProjectPath, isNewProjectFormat),
                    ManagerName = "Documentation Manager",
                    SetResult = (r, b) => r.DocumentManager = b,
                    LoadProjectStage = LoadProjectStage.Documentation
                },
            ];
        }
        /// <summary>
        /// A missing file is removed from the recent list and reported by an exception, before any
        /// transformation starts. Any later exception is logged and sets Common to false instead of
        /// propagating. The finally block always ends the transformation started by OpenScene.
        /// </summary>
        protected virtual ProjectLoadResult Open(string fullName)
        {
            IsProjectChanged = false;
            LoadProjectStageChanged?.Invoke(this, LoadProjectStage.Init);

            ProjectLoadResult loadResult = new();
            if (!File.Exists(fullName))
            {
                RemoveProjectFromRecentList(fullName);
                throw new FileNotFoundException($"Project '{fullName}' not found", fullName);
            }

            // The new project format is detected by the presence of the materials data file in the
            // project's folder.
            bool isNewProjectFormat = File.Exists(Path.Combine(LCFileManager.GetMaterialsDataFilePath(Path.GetDirectoryName(fullName)!)));
            try
            {
                LoadProjectStageChanged?.Invoke(this, LoadProjectStage.Scene);
                loadResult.SceneManager = OpenScene(fullName, isNewProjectFormat);

                // Layers are rebuilt from the loaded scene objects before the manager steps run.
                _layerManager.Restore(SceneManager);

                List<LoadManagerFuncItem> loadFunctions = GetLoadActionItems(isNewProjectFormat);
                LoadManagers(loadFunctions, loadResult);

                LoadProjectStageChanged?.Invoke(this, LoadProjectStage.Build);

                // The map is rebuilt only after every manager step, because it spans objects that
                // those steps load.
                AddressingManager.RebuildLcMap(AddressingManager.GetPrimitives<LCObject>().ToList());

                // Rasters held by scenarios each get an id from RasterManager.GetNewCurrentId and
                // are then added to the raster manager.
                IReadOnlyCollection<Raster> rasterCollection = ScenarioManager.GetPrimitives<Raster>();
                if (rasterCollection.Count != 0)
                {
                    rasterCollection.ForEach(x => x.Id = RasterManager.GetNewCurrentId());
                    RasterManager.AddObjects(rasterCollection.Cast<LCObject>().ToArray());
                }

                // Applied last, so the room manager reflects the opened project's stored view,
                // lighting, grid and signal settings.
                LoadProjectSettings();

                LoadProjectStageChanged?.Invoke(this, LoadProjectStage.Complete);
                ProjectChanged?.Invoke(CurrentProject, EventArgs.Empty);

                // Inside the try, so a failed load does not reconfigure the reminder timer.
                StartSaveNotifyTimer();

            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e.Message);
                loadResult.Common = false;
                
            }
            finally
            {
                SceneManager.EndTransformation();
            }

            return loadResult;
        }

        /// <summary>
        /// Runs every step even after one fails and ANDs their results. A step that throws leaves
        /// its ProjectLoadResult field unset, because SetResult is skipped, and makes the return
        /// value false.
        /// </summary>
        protected bool LoadManagers(List<LoadManagerFuncItem> loadFunctions, ProjectLoadResult loadResult)
        {
            bool result = true;
            foreach (var fi in loadFunctions)
            {
                try
                {
                    LoadProjectStageChanged?.Invoke(this, fi.LoadProjectStage);
                    bool loaded = fi.LoadFunction();
                    result &= loaded;
                    fi?.SetResult?.Invoke(loadResult, loaded);
                    
                    if (!loaded)
                    {
                        LogManager.GetCurrentClassLogger().Error($"Error on loading: {fi!.ManagerName}");
                    }
                }
                catch (Exception e)
                {
                    LogManager.GetCurrentClassLogger().Error(e.Message);
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Runs on the timer's thread. With a 300-second period and unsaved changes, successive
        /// ticks report 300, then 600, and so on.
        /// </summary>
        private void OnSaveNotify(object? sender, ElapsedEventArgs elapsedEventArgs)
        {
            if (IsProjectChanged)
            {
                _dueSaveTime += _saveNotifyPeriod;
                ProjectSaveNotify?.Invoke(CurrentProject, _dueSaveTime);
            }
        }
        /// <summary>
        /// Saves all scene objects to the project files.
        /// Par: path of saving folder
        /// </summary>
        protected virtual void Save(string? path, string? settingsPath, bool saveAs)
        {
            // An empty path writes nothing. Otherwise the order is: folders, scenario names,
            // scene, repository, managers, clearing the flag, settings, recent list and preview.
            lock (_lock)
            {
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }
                LCFileManager.CreateIfNotExist(path, FileAttributes.Directory);
                LCFileManager.CreateIfNotExist(settingsPath, FileAttributes.Directory);

                // Storing the enabled scenario names lets LoadScenarios restore the same set when
                // the project is opened.
                CurrentProject!.ScenarioNames = ScenarioManager.EnabledScenarios;

                SceneManager.SaveSceneObjects(path, false);
                // The repository is built from the scene entities, and it can write new repository
                // ids into objects that had none.
                SaveProjectRepository(SceneManager.GetPrimitives<LCSceneEntity>().ToArray(), path);

                RasterManager.Save(path, CurrentProject.Name, false);
                ScenarioManager.SaveScenarios(path, CurrentProject.Name, false);
                AddressingManager.Save(path, CurrentProject.Name, false);
                _documentationManager.Save(path, CurrentProject.Name, false);

                IsProjectChanged = false;

                SaveProjectSettings(settingsPath);

                // The recent entry always uses the .lcdz extension and the project name, whatever
                // file was opened.
                string projectFile = string.Concat(CurrentProject.Name, ".lcdz");
                string projectFullName = Path.Combine(path, projectFile);
                SaveRecentSettings(projectFullName);

                string pictureName = $"Preview_{DateTime.Now:yyMMdd-HHmmss}.png";
                // The preview name carries a local timestamp, so each save adds a new image; the
                // capture's result is not checked.
                MakeAndSaveScreenCapture(pictureName, 640, 480);
            }
        }
        /// <summary>
        /// Files inside the temporary project folder are kept out of the recent list and the
        /// last-opened path, but application settings are saved either way.
        /// </summary>
        protected void SaveRecentSettings(string fileName)
        {
            if (string.IsNullOrEmpty(TempProjectPath) || !fileName.StartsWith(TempProjectPath))
            {
                _applicationSettings!.Recent.AddToStart(fileName);
                _applicationSettings.LastOpenedProjectFolderPath.Value = fileName;
            }

            SettingsService.Save(SettingsType.Application);
        }

        public void RemoveProjectFromRecentList(string fileName)
        {
            _applicationSettings!.Recent.Remove(fileName);
            SettingsService.Save(SettingsType.Application);
        }

        /// <summary>
        /// With no folder given, the settings are written to the current project's settings folder;
        /// nothing is written when no project is open.
        /// </summary>
        protected void SaveProjectSettings(string? settingsFolderPath = null)
        {
            if (CurrentProject == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(settingsFolderPath))
            {
                settingsFolderPath = ProjectSettingsPath;
            }

            SettingsService.SaveAs(SettingsLocation.Project, settingsFolderPath!);
        }
        /// <summary>
        /// Unlike CreateNewEmptyProject, the viewport comes from the project's stored
        /// ActiveViewPort, passed through a byte cast.
        /// </summary>
        protected void LoadProjectSettings()
        {
            if (CurrentProject == null)
            {
                return;
            }

            ProjectSettings projectSettings = CurrentProject.ProjectSettings;
            _roomManager.ViewPort = (CommonEntities.Enums.ViewportsLayoutType)(byte)projectSettings.ActiveViewPort.Value;
            _roomManager.AmbientAndDirectionalLightOnOff = (AmbientAndDirectionalLight)projectSettings.AmbientAndDirectionalLightOnOff.Value;
            _roomManager.LightOnOff = (Light)projectSettings.LightOnOff.Value;
            _roomManager.Grid3DVisibility = projectSettings.Grid3DVisibility;
            _roomManager.SendCommandsToDevices = DefaultSendCommandsToDevices;
            _roomManager.SignalLevel = projectSettings.SignalLevel.Value;
        }
        /// <summary>
        /// Keeps the timer's previous on or off state and rereads the period; a period of 0 leaves
        /// the timer stopped. Stopping and re-enabling restarts the countdown. For example, a
        /// period of 60 seconds sets an interval of 60000 milliseconds.
        /// </summary>
        private void StartSaveNotifyTimer()
        {
            if (!Helper.IsAlbeDor || _saveNotifyTimer == null)
            {
                return;
            }

            bool enabled = _saveNotifyTimer.Enabled;
            _saveNotifyTimer.Stop();

            _saveNotifyPeriod = _applicationSettings?.AutoSavePeriod ?? 0;
            if (_saveNotifyPeriod != 0)
            {
                _saveNotifyTimer.Interval = TimeSpan.FromSeconds(_saveNotifyPeriod).TotalMilliseconds;
                _saveNotifyTimer.Enabled = enabled;
            }
        }
        /// <summary>
        /// Rebuilds the project-local XML catalogue for lamps, light sensors and motion sensors,
        /// skipping custom direct-view lamps. The application repository cache is filled first if
        /// it is empty, because global lookups below depend on it.
        /// </summary>
        protected void SaveProjectRepository(LCSceneEntity[] sceneObjects, string folderPath)
        {
            var sourcedb = new XmlFileRepositoryManager{ DbFilePath = LCFileManager.GetProjectDataBaseFilePath(folderPath, "RepositoryDataBase.xml") };
            sourcedb.FillCache();
            if (LCApplication.Instance.AppRepositoryManager.GetCache() == null ||
                !LCApplication.Instance.AppRepositoryManager.GetCache().Any())
            {
                LCApplication.Instance.AppRepositoryManager.FillCache();
            }
            
            foreach (var repositorySceneObject in sceneObjects)
            {
                if (repositorySceneObject is LCLamp || repositorySceneObject is LCLightSensor ||
                    repositorySceneObject is LCMotionSensor)
                {
                    if (repositorySceneObject is LCCustomDirectViewLamp)
                        continue;
                    // A non-empty id that is not a valid GUID makes the Guid constructor throw a
                    // FormatException, which leaves this method before the catalogue is saved.
                    var guid = string.IsNullOrEmpty(repositorySceneObject.RepositoryItemId)
                        ? Guid.Empty
                        : new Guid(repositorySceneObject.RepositoryItemId);

                    // An object with no id gets a new catalogue entry built from its own data, and
                    // the new id is written back to it.
                    if (Guid.Empty == guid)
                    {
                        AddNewRepositoryItem(sourcedb, repositorySceneObject);
                    }
                    else
                    {
                        var repositoryItem = sourcedb.GetRepositoryItemByIdFromCache(guid);
                        RepositoryItem? globalItem = null;

                        // A lamp entry already in the project catalogue is refreshed from a global
                        // lamp whose name, series and manufacturer match, ignoring case; otherwise
                        // it is kept unchanged.
                        if (repositoryItem != null)
                        {
                            if (repositoryItem is RepositoryLamp repositoryLamp)
                            {
                                globalItem = LCApplication.Instance.AppRepositoryManager.GetRepositoryItems<RepositoryLamp>()
                                    .FirstOrDefault(x => x.Name.Equals(repositoryLamp.Name, StringComparison.InvariantCultureIgnoreCase) 
                                                         && x.Series.Equals(repositoryLamp.Series, StringComparison.InvariantCultureIgnoreCase) 
                                                         && x.ManufactureName.Equals(repositoryLamp.ManufactureName, StringComparison.InvariantCultureIgnoreCase));
                            }

                            if (globalItem != null)
                            {
                                // The global entry is cloned and given the local id, so scene
                                // objects that refer to that id still resolve.
                                globalItem = globalItem.Clone();
                                globalItem.Id = repositoryItem.Id;
                                sourcedb.ReplaceRepositoryItem(repositoryItem, globalItem);
                            }
                        }
                        else
                        {
                            // An id missing from the project catalogue is looked up in the
                            // application repository, then in the user repository. If neither has
                            // it, the id is logged and skipped.
                            globalItem = LCApplication.Instance.AppRepositoryManager.GetRepositoryItemByIdFromCache(guid);
                            if (globalItem == null)
                            {
                                globalItem = LCApplication.Instance.UserRepositoryManager.GetRepositoryItemByIdFromCache(guid);
                                if (globalItem == null)
                                {
                                    LogManager.GetCurrentClassLogger().Error($"Failed to get repository item {guid}");
                                    continue;
                                }
                            }

                            sourcedb.AddObjectsToRepository(globalItem);
                        }

                    }
                }
            }
            
            // Written once, after all objects have been processed.
            sourcedb.Save();
        }

        /// <summary>
        /// Catalogue entries that no scene object refers to are removed, and mesh files and IES
        /// files that no object uses are deleted from the meshes and photometry folders.
        /// </summary>
        public void DeleteUnusedRepositoryItems(LCSceneEntity[] sceneObjects, string? projectPath, IRepositoryFileManager repositoryManager)
        {
            var meshIdsInProject = new HashSet<string>();
            // Loops over a ToList snapshot of the cache, so the deletions inside the loop do not
            // act on the sequence being enumerated.
            foreach (var repositorySceneObject in repositoryManager.GetCache().ToList())
            {
                if (!sceneObjects.Any(x => !string.IsNullOrEmpty(x.RepositoryItemId) && new Guid(x.RepositoryItemId) == repositorySceneObject.Id))
                {
                    repositoryManager.DeleteRepositoryItem(repositorySceneObject);
                }
            }

            foreach (var sceneObject in sceneObjects)
            {
                foreach (ResourceData meshData in sceneObject.ResourceDataList)
                {
                    // Files are kept by full path: a mesh id "m1" keeps "m1.lcez" inside the
                    // meshes folder.
                    meshIdsInProject.Add(Path.Combine(LCFileManager.GetMeshesFolderPath(projectPath), 
                        $"{meshData.MeshId}.lcez"));
                }
            }
            
            LCFileManager.RemoveUnusedFiles(meshIdsInProject, LCFileManager.GetMeshesFolderPath(projectPath));
            
            var iesFilesInProject = new HashSet<string>();
            foreach (var lamp in sceneObjects.OfType<LCLamp>())
            {
                if (!string.IsNullOrEmpty(lamp.IesRelativeFilePath))
                {
                    // Lamp IES paths are stored relative to the project folder, so they are
                    // combined with it to match the full file paths.
                    iesFilesInProject.Add(Path.Combine(projectPath, lamp.IesRelativeFilePath));
                }
            }
            LCFileManager.RemoveUnusedFiles(iesFilesInProject, LCFileManager.GetLampPhotometryFolderPath(projectPath));
        }
        /// <summary>
        /// Builds an entry by type, checking lamps first, then motion sensors, then light sensors.
        /// Each new entry gets a fresh GUID that is written back to the object's RepositoryItemId,
        /// which SaveProjectRepository then finds on the next save. Other entity types get nothing.
        /// </summary>
        private void AddNewRepositoryItem(IRepositoryFileManager repositoryManager, LCSceneEntity sceneEntity)
        {
            if (sceneEntity is LCLamp)
            {
                LCLamp? lCLamp = sceneEntity as LCLamp;
                // Lamp fields are copied from the descriptor's vendor, application, optical,
                // electric, address-map and physical parts.
                var newRepItem = new RepositoryLamp()
                {
                    Id = Guid.NewGuid(),
                    DateAdded = DateTime.Now,
                    ManufactureName = lCLamp!.LampDescriptor!.Vendor!.ProducerCode,
                    Series = lCLamp.LampDescriptor!.Vendor!.Series,
                    Name = lCLamp.Name,
                    ApplicationType = lCLamp.LampDescriptor!.LampApplication!.LampApplicationType,
                    MountingType = lCLamp.LampDescriptor!.LampApplication!.MountingType,
                    LampKind = lCLamp.LampDescriptor!.LampApplication!.LampKinds,
                    EmissionType = lCLamp.LampDescriptor!.Optical!.EmissionType,
                    LightSurface = lCLamp.LampDescriptor!.Optical!.LightSurface,
                    GlassType = lCLamp.LampDescriptor!.Optical!.GlassType,
                    LightFlux = lCLamp.LampDescriptor!.Optical!.LightFlux,
                    Angle1 = lCLamp.LampDescriptor!.Optical!.Angle1,
                    Angle2 = lCLamp.LampDescriptor!.Optical!.Angle2,
                    Vmax = lCLamp.LampDescriptor!.Electric!.Vmax,
                    Vmin = lCLamp.LampDescriptor!.Electric!.Vmin,
                    VoltageType = lCLamp.LampDescriptor!.Electric!.VoltageType,
                    Power = lCLamp.LampDescriptor!.Electric!.Watt,
                    ControlType = lCLamp.LampDescriptor!.Electric!.ControlType,
                    IPType = lCLamp.LampDescriptor!.Electric!.IngressProtection,
                    PixelCount = lCLamp.LampDescriptor!.AddressMapInfo!.LogicalPixelsCount,
                    Colors = lCLamp.LampDescriptor!.GetColors(),
                    Shape = lCLamp.LampDescriptor!.PhysicalParams!.LampShape,
                    Length = lCLamp.LampDescriptor!.PhysicalParams!.Length,
                    Width = lCLamp.LampDescriptor!.PhysicalParams!.Width,
                    Height = lCLamp.LampDescriptor!.PhysicalParams!.Height,
                    Weight = lCLamp.LampDescriptor!.PhysicalParams!.Weight
                };
                lCLamp.RepositoryItemId = newRepItem.Id.ToString();
                repositoryManager.AddObjectsToRepository(newRepItem);
            }
            else if (sceneEntity as LCMotionSensor is { } motionSensor)
            {
                var newRepItem = new RepositoryMotionSensor()
                {
                    Id = Guid.NewGuid(),
                    Name = motionSensor.Name,
                    DateAdded = DateTime.Now,
                    AzimuthAngle = motionSensor.AzimuthAngle,
                    PolarAngle1 = motionSensor.PolarAngle1,
                    PolarAngle2 = motionSensor.PolarAngle2,
                    ZoneOrientation = LCMath.Vector3ToString(motionSensor.ZoneOrientation),
                    ZoneSize = LCMath.Vector3ToString(motionSensor.ZoneSize)
                };
                motionSensor.RepositoryItemId = newRepItem.Id.ToString();
                repositoryManager.AddObjectsToRepository(newRepItem);
            }
            else if (sceneEntity as LCLightSensor is { } lightSensor)
            {
                var newRepItem = new RepositoryLightSensor()
                {
                    Id = Guid.NewGuid(),
                    Name = lightSensor.Name,
                    DateAdded = DateTime.Now
                };
                lightSensor.RepositoryItemId = newRepItem.Id.ToString();
                repositoryManager.AddObjectsToRepository(newRepItem);
            }
        }
        /// <summary>
        /// The short delay honours the token, since Task.Delay throws when cancelled. The check
        /// after it catches a cancellation that arrives as the delay ends; the load itself is
        /// synchronous.
        /// </summary>
        public async Task<ProjectInfo?> LoadProjectInfo(string projectFilePath,
            CancellationToken cancellationToken = default)
        {
            await Task.Delay(10, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            return SceneManager.LoadProjectInfo(projectFilePath);
        }
        /// <summary>
        /// Describes one load step: a function that returns success, a name for error logs, a
        /// setter that stores the flag in ProjectLoadResult, and the stage reported before the step
        /// runs.
        /// </summary>
        protected record LoadManagerFuncItem
        {
            public Func<bool> LoadFunction { get; init; }
            public string ManagerName { get; init; } = string.Empty;
            public Action<ProjectLoadResult, bool> SetResult { get; init; }
            public LoadProjectStage LoadProjectStage { get; init; }
        }
    }
