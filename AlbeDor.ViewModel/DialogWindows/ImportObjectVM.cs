/*
 * Loads a 3D model file into a private preview scene and publishes the result as a selectable
 * entity with its properties. A path arriving through CurrentFile or NewFileTreeOnSelectedChanged
 * starts a background load. That load imports the file with the converter settings, registers its
 * resources, wraps the root entity in a SaveLoadDto and passes it to SetSubject. SetSubject
 * rebuilds the preview with a scaled clone and a fresh camera, fills the property grid and raises
 * SelectedObjectChanged. IsBusy and Model3DVM.IsLoading stay true from the start of a load until
 * its continuation runs, and any converter setting change reloads the current file.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Xpf.Core;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Utils;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.PropertyGridItems;
using AlbeDor.ViewModel.Services;
using NLog;
using System.Windows.Threading;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class ImportObjectVM : BusyViewModel, IImportObjectWindowViewModel, ISelectObject
    {
        public bool FclVisibility => false;
        
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IImportSceneObject _converter;
        /// <summary>
        /// Logical tree obtained for LogicalTreeType.ImportObjectWindow; every preview change goes
        /// through it.
        /// </summary>
        private readonly SceneManager _logicalTree;
        private readonly ApplicationSettings? _applicationSettings;
        private readonly IInteractionService _interactionService;
        private SaveLoadDto? _selectedSubject;



        public PrimitiveGraphicViewModel Model3DVM { get; set; }
        public PropertyGridViewModel PropertyGridVM { get; set; }
        public BaseSettingsVM? Environment { get; set; }
        public ConverterSettingsVM? ConverterSettings { get; set; }

        public SaveLoadDto? SelectedEntity { get; set; }
        private AssimpPropertiesVM<LCSceneEntity>? _subjVM;
        public event EventHandler? SelectedObjectChanged;
        /// <summary>
        /// Token of the latest load; starting a new load cancels it, so an older load that finishes
        /// importing later does not install its subject.
        /// </summary>
        private CancellationTokenSource? _cancelationToken;
        private bool _isButtonEnable;

        public ImportObjectVM(ILogicalTreeService logicalTreeService, ISettingsService settingsService, IImportSceneObject sceneObjectImporter, IInteractionService interactionService) : base()
        {
            _converter = sceneObjectImporter ?? throw new ArgumentNullException(nameof(sceneObjectImporter));
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            _applicationSettings = settingsService.GetSettings(SettingsType.Application) as ApplicationSettings;
            _logicalTree = logicalTreeService.GetLogicalTree(LogicalTreeType.ImportObjectWindow);
            Model3DVM = new PrimitiveGraphicViewModel(_logicalTree);
            PropertyGridVM = new PropertyGridViewModel();
            InitSettings(settingsService);
        }

        public bool IsButtonEnable
        {
            get => _isButtonEnable;
            set
            {
                _isButtonEnable = value;
                NotifyPropertyChanged(nameof(IsButtonEnable));

            }
        }

        public void ViewLoaded()
        {

        }

        public void Activate()
        {
            
        }

        /// <summary>
        /// Clears the selection, deactivates the preview engine and saves the light and converter
        /// settings edited in this window.
        /// </summary>
        public void Deactivate()
        {
            UnselectItem();
            Model3DVM.Deactivate(true);
            Environment?.SaveSettings();
            ConverterSettings?.SaveSettings();
        }

        public void UnselectItem()
        {
            SelectedEntity = null;
        }

        /// <summary>
        /// Disposes the property view model, clears the scene through SetSubject with a null
        /// subject, and only then drops the view models and disposes the engine.
        /// </summary>
        public void Dispose()
        {
            if (_subjVM != null)
            {
                _subjVM.Dispose();
                _subjVM = null;
            }

            SetSubject(null, false, true);
            Model3DVM = null;
            PropertyGridVM = null;

            _logicalTree.Engine.Dispose();
        }

        /// <summary>
        /// Re-imports the current file so the preview reflects the new converter settings; nothing
        /// happens when the file no longer exists.
        /// </summary>
        private void ConverterSettings_SettingChanged(object? sender, System.EventArgs e)
        {
            if (File.Exists(CurrentFile))
                FileTreeOnSelectedChanged(CurrentFile);
        }

        /// <summary>
        /// Every assignment starts a load, even for the same path, and a path that does not exist
        /// throws ArgumentException from FileTreeOnSelectedChanged.
        /// </summary>
        public string CurrentFile
        {
            get => _currentFile;
            set
            {
                _currentFile = value;
                OnActivating();

                FileTreeOnSelectedChanged(_currentFile);
            }
        }

        string _currentFile = string.Empty;

        private void OnActivating()
        {

        }

        /// <summary>
        /// The engine is initialised lazily; if that fails, the method returns without touching the
        /// selection. The engine is stopped while the scene changes, and the finally block restarts
        /// it on every path, including the early return for a missing entity. With addResources
        /// false, the caller has already cleared the objects and registered the resources, as
        /// LoadModel and LoadSubjectFromFile do.
        /// </summary>
        private void SetSubject(SaveLoadDto? value, bool notify = true, bool addResources = true)
        {
            if (!Model3DVM.IsEngineInitialized)
            {
                Model3DVM.Initialize();
                Model3DVM.Activate();
            }

            // Если движок так и не запустился, выходим
            if (Model3DVM.IsEngineInitialized != true)
            {
                return;
            }

            // Блокируем движок и изменяем сцену
            _logicalTree.StopEngine();
            try
            {
                if (addResources)
                    _logicalTree.RemoveAllObjects();

                _selectedSubject = value;
                SelectedEntity = _selectedSubject;

                // Only the first LCSceneEntity among the saved objects is shown in the preview.
                LCSceneEntity? ent = _selectedSubject?.SaveLoadObjects.OfType<LCSceneEntity>().ToArray().FirstOrDefault();

                // Добавляем данные ресурсов
                if (addResources && _selectedSubject != null)
                    _logicalTree.AddResources(_selectedSubject.Geometry, _selectedSubject.Materials);

                if (ent != null)
                {
                    // The object scaled and added to the preview is a clone, while SelectedEntity
                    // still refers to the subject passed in.
                    var clone = ent?.Clone(null, true) as LCSceneEntity;
                    if (clone != null)
                    {
                        // Регистрируем объект в LogicalTree
                        _logicalTree.RegisterObject(clone);

                        // Задаём объекту размер
                        clone.UserScale = GetObjectScaleForEngine(clone.GetBoundingBox().GetSize());

                        // Добавляем добъект в LogicalTree
                        _logicalTree.AddObjects(clone);

                        // The camera is reset for each subject to look at the origin from (10, 10,
                        // 10), and CameraToObject then positions it on the clone.
                        Camera camera = new()
                        {
                            CameraViewType = CameraViewType.Free,
                            FillMode = FillMode.Solid,
                            From = new Vector3(10, 10, 10),
                            To = Vector3.Zero,
                            Type = CameraTypes.Camera3DCrystalBall
                        };

                        // Обновляем камеру в LogicalTree
                        _logicalTree.UpdateCamera(camera);

                        // Приближаем камеру к объекту
                        _logicalTree.CameraToObject(clone, PositioningTypes.Positioning);
                    }
                }

                // With no entity, the property grid and SelectedObjectChanged are left untouched,
                // although SelectedEntity has already been set.
                if (ent == null)
                    return;

                // Добавляем данные свойств
                PropertyGridSetData(ent, _selectedSubject?.DrawingDataInfo);

                // Оповещаем об изменениях
                if (notify)
                    NotifyPropertyChanged(nameof(Model3DVM));

                OnSelectedObjectChanged();
            }
            finally
            {
                _logicalTree.StartEngine();
            }
        }


        /// <summary>
        /// Получить масштаб объекта
        /// </summary>
        /// <param name="objectSize">Размер объекта</param>
        static Vector3 GetObjectScaleForEngine(Vector3 objectSize)
        {
            var x = objectSize.X;
            var y = objectSize.Y;
            // This gives a uniform scale that brings the largest dimension to 10 units. For
            // example, a size of (2, 4, 5) gives z = 5 and a scale of 2 on every axis, so the
            // preview shows a 4 by 8 by 10 box.
            var z = Math.Max(objectSize.Z, Math.Max(x, y));
            return new Vector3(10 / z);
        }

        /// <summary>
        /// Disposes the previous property view model before creating one for the entity, and copies
        /// the mesh, face and texture counts when loading info is present; the field then keeps the
        /// view model the grid reports, or null when no entity was given.
        /// </summary>
        private void PropertyGridSetData(LCSceneEntity? obj, DrawingDataInfo drawingDataInfo)
        {
            if (_subjVM != null)
            {
                _subjVM.Dispose();
                _subjVM = null;

            }

            AssimpPropertiesVM<LCSceneEntity>? newObj = new AssimpPropertiesVM<LCSceneEntity>(obj!, ConverterSettings);

            if (drawingDataInfo != null && newObj != null)
            {
                newObj.MeshesCount = drawingDataInfo.MeshesCount;
                newObj.FacesCount = drawingDataInfo.FacesCount;
                newObj.TexturesCount = drawingDataInfo.TexturesCount;
            }

            PropertyGridVM.SetSelection(newObj, VisualAppearenceTypes.Standart);

            _subjVM = obj == null ? null : PropertyGridVM.GetObjectVM() as AssimpPropertiesVM<LCSceneEntity>;
        }

        /// <summary>
        /// Each call cancels the previous load's token and loads on a worker thread after pointing
        /// the models resource folder setting at the file's directory. The continuation runs
        /// whether the load succeeded, failed or was cancelled, clearing IsBusy and IsLoading and
        /// closing the wait indicator.
        /// </summary>
        void FileTreeOnSelectedChanged(string fullName)
        {
            // The wait indicator is shown on the UI thread after the file check, so a missing
            // file throws before the indicator opens.
            if (File.Exists(fullName) == false)
            {
                throw new ArgumentException(fullName);
            }
            // Invoke creates the indicator on the UI thread even when this method runs on a worker
            // thread.
            Application.Current.Dispatcher.Invoke(ShowWaitIndicator);
            IsBusy = true;
            Model3DVM.IsLoading = true;
            Task.Run((() =>
            {
                _applicationSettings.ModelsResourcesFolderPath.Value = Helper.GetDirectoryName(fullName);
                _cancelationToken?.Cancel();
                _cancelationToken = new CancellationTokenSource();
                LoadModel( fullName, _cancelationToken.Token);
            })).ContinueWith(_ =>
            {
                IsBusy = false;
                Model3DVM.IsLoading = false;
                HideWaitIndicator();
            });
        }


        void ShowWaitIndicator()
        {
            var wic = SplashScreenManager.CreateWaitIndicator();
            wic.ViewModel.Status = Resources.Loading;
            var window = _interactionService.GetView("ImportModelDialog") as Window;
            // The indicator is centred on the import dialog window returned by the interaction
            // service and blocks input to that window.
            wic.Show(window!, WindowStartupLocation.CenterOwner, true, InputBlockMode.Owner, 700);
        }


        void HideWaitIndicator()
        {
            SplashScreenManager.CloseAll();
        }

        /// <summary>
        /// Performs the same load as FileTreeOnSelectedChanged, but the calling thread polls
        /// IsLoading every 100 ms until the continuation clears it, then closes the indicator. It
        /// returns true whenever it returns at all. A missing file throws ArgumentException after
        /// the indicator is already shown. ImportModelDialogVM calls this through Task.Run, so the
        /// wait happens on a worker thread.
        /// </summary>
        public bool NewFileTreeOnSelectedChanged(string fullName)
        {
            Application.Current.Dispatcher.Invoke(ShowWaitIndicator);
            if (File.Exists(fullName) == false)
            {
                throw new ArgumentException(fullName);
            }
            IsBusy = true;



            Model3DVM.IsLoading = true;
            Task.Run((() =>
            {
                _applicationSettings.ModelsResourcesFolderPath.Value = Helper.GetDirectoryName(fullName);
                _cancelationToken?.Cancel();
                _cancelationToken = new CancellationTokenSource();
                LoadModel(fullName, _cancelationToken.Token);
            })).ContinueWith(_ =>
            {
                IsBusy = false;
                Model3DVM.IsLoading = false;

            });

            while (Model3DVM.IsLoading == true)
            {
                Task.Delay(100).Wait();
            }

            HideWaitIndicator();
            return true;
        }



        /// <summary>
        /// Cancellation is checked only after the import, so a superseded load still reads its file
        /// but does not install its subject. Any exception clears the scene through SetSubject with
        /// a null subject, is logged and is shown in an error box.
        /// </summary>
        private void LoadModel(string path, CancellationToken token)
        {
            try
            {
                _logicalTree.RemoveAllObjects();
                SaveLoadDto? subj = LoadSubjectFromFile(path);
                if (token.IsCancellationRequested)
                    return;
                SetSubject(subj!, true, false);
            }
            catch (Exception e)
            {
                SetSubject(null!, true, true);
                _logger.Error(e);
                _interactionService.ShowErrorBox(Resources.UnableLoadFile, Resources.Error);
            }

        }
        /// <summary>
        /// Загрузка файла с диска
        /// </summary>
        /// <param name="file">Путь до файла</param>
        /// <returns>Сцена</returns>
        private SaveLoadDto? LoadSubjectFromFile(string file)
        {
            // Returns null for a missing file or an empty import. Otherwise it registers the
            // imported meshes and materials here, which is why LoadModel calls SetSubject without
            // adding resources again.
            if (!File.Exists(file))
                return null;

            LCModelData? data = _converter.ImportFile(file, ConverterSettings?.Settings);

            if (data == null)
                return null;

            // Заношу данные о ресурсах
            _logicalTree.AddResources(data);

            LCSceneEntity ent = LCSceneEntityHelper.GetInstance(data);
            ent.IsFixed = true;

            var saveLoadObjects = ent
                .GetAllLCObjects<LCSceneObject>()
                .Cast<ISaveLoad>().ToList();

            return new SaveLoadDto
            {
                SaveLoadObjects = saveLoadObjects,
                Geometry = data.Meshes,
                Materials = data.Materials
            };
        }

        /// <summary>
        /// The converter settings type is registered with defaults only if absent, so settings
        /// already held by the service are kept; subscribing to SettingChanged makes later edits
        /// reload the file.
        /// </summary>
        private void InitSettings(ISettingsService settingsService)
        {
            Environment = new(SettingsType.LightSettings, settingsService);
            if (!settingsService.IsRegister(SettingsType.Converter))
                settingsService.Register(SettingsType.Converter, new ConverterSettings(), nameof(ConverterSettings));
            ConverterSettings = new(SettingsType.Converter, settingsService);
            ConverterSettings.SettingChanged += ConverterSettings_SettingChanged;
        }

        private void OnSelectedObjectChanged()
        {
            SelectedObjectChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
