/*
 * Drives a dialog for defining a custom luminaire, with a property grid editing a RepositoryLampVM
 * whose change notifications rebuild an LCLamp shown in a private 3D scene. The lamp's geometry
 * comes from an embedded standard mesh or a user model file, and its light data from an IES
 * photometry file. Activate creates the editing model and loads stored custom materials, and
 * Deactivate tears the scene down. On Add, the IES file, image, geometry, meshes and materials are
 * written under the user repository's "Custom" folder and the lamp is saved to
 * CustomLuminaries.xml. If the main window shows the scene room and no add-entity window is
 * visible, the lamp is also placed in the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.ComponentModel;
using NLog;
using AlbeDor.Model;
using AlbeDor.Model.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Utils;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.LampData;
using AlbeDor.Model.Services.Repository;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.PropertyGridItems;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Mathematics;
using AlbeDor.Global;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Enums.LampData;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities;
using AlbeDor.Model.Rooms;
using AlbeDor.UI.Strings;
using SceneEntityData = AlbeDor.Model.Entities.Drawable.SceneEntityData;

namespace AlbeDor.ViewModel.DialogWindows
{
    using Rooms = AlbeDor.Model.Rooms.Rooms;
    public class CustomLuminaryDialogVM : BaseDialogViewModel
    {
        private readonly ApplicationSettings _applicationSettings;
        private readonly ISaveLoadSceneObject _saveLoadSceneObject;
        private readonly IImportSceneObject _sceneObjectImporter;
        private readonly ILuminaryConverter _luminaryConverter;
        private readonly IRepositoryItemLoader _repositoryItemLoader;
        private readonly IInteractionService _interactionService;
        private readonly ISettingsService _settingsService;
        private readonly ISaveLoadMeshService _saveLoadMeshService;

        /// <summary>
        /// Static, so the choice is shared by all instances and kept between openings of the dialog
        /// within the process.
        /// </summary>
        private static bool _attachToSurface = true;
        /// <summary>
        /// Cornell-box backdrop entity, loaded at most once per instance by InitializeWalls.
        /// </summary>
        private LCSceneEntity _walls;
        /// <summary>
        /// Lamp objects, meshes and materials last built by OnModelChanged; DoAdd and
        /// SaveLuminaryGeometry read from it.
        /// </summary>
        private SceneEntityData.SaveLoadDto _sceneObjectToAdd;
        private readonly SceneManager _logicalTree;
        private RepositoryLampVM _repositoryLampVM;
        private LumVisualiserViewModel _visualiserVM;
        private LCLamp _lamp;
        private bool _activated;
        private Visibility _attachToSurfaceVisibility;
        /// <summary>
        /// IES path handed in before Activate; Activate applies it to the new editing model and
        /// Deactivate resets it to empty.
        /// </summary>
        private string _iesFilePathOnLoad;

        public CustomLuminaryDialogVM(
            ILogicalTreeService logicalTreeService,
            IInteractionService interactionService,
            ISettingsService settingsService,
            ISaveLoadSceneObject saveLoadSceneObject,
            ILuminaryConverter luminaryConverter,
            IImportSceneObject sceneObjectImporter,
            IRepositoryItemLoader repositoryItemLoader,
            ISaveLoadMeshService saveLoadMeshService,
            IProjectManager projectManager)
        {
            _applicationSettings = (ApplicationSettings)settingsService.GetSettings(CommonEntities.Enums.SettingsType.Application);
            _saveLoadSceneObject = saveLoadSceneObject;
            _sceneObjectImporter = sceneObjectImporter;
            _luminaryConverter = luminaryConverter;
            _repositoryItemLoader = repositoryItemLoader;
            _interactionService = interactionService;
            _settingsService = settingsService;
            _saveLoadMeshService = saveLoadMeshService;

            // The scene manager dedicated to this window, so lamps, walls and cached resources
            // here stay apart from the main scene.
            _logicalTree = logicalTreeService.GetLogicalTree(Model.LT.LogicalTreeType.CustomLuminaryWindow);
            Model3DVM = new LuminaryGraphicViewModel(_logicalTree, projectManager);
            // Engine start-up fixes the camera, and a left click in the view toggles attachment
            // through DoAttach.
            Model3DVM.EngineInitialized += Model3DEngineInitialized;
            Model3DVM.LeftMouseClick += LeftMouseClickOnModel3D;

            PropertyGridVM = new PropertyGridViewModel();
            AddCommand = new Command(DoAdd, CanAdd);
            TakeOnAttach = new Command(DoAttach, CanDoAttach);
            Rotate45 = new Command(DoRotate45, obj => Lamp != null);
        }

        /// <summary>
        /// Raises no change notification; the value lives in the static field.
        /// </summary>
        public bool AttachToSurface
        {
            get { return _attachToSurface; }
            set { _attachToSurface = value; }
        }

        public Visibility AttachToSurfaceVisibility
        {
            get { return _attachToSurfaceVisibility; }
            set
            {
                _attachToSurfaceVisibility = value;
                NotifyPropertyChanged(nameof(AttachToSurfaceVisibility));
            }
        }

        public bool PreviewEnabled
        {
            // Reads and writes the shared application settings object directly, so a change here
            // reaches every consumer of that setting.
            get { return _applicationSettings.Preview3DObjectsEnabled.Value; }
            set
            {
                _applicationSettings.Preview3DObjectsEnabled.Value = value;
                NotifyPropertyChanged(nameof(PreviewEnabled));
            }
        }

        public LuminaryGraphicViewModel Model3DVM { get; set; }

        public SceneEntityData.SaveLoadDto SceneObjectToAdd
        {
            get { return _sceneObjectToAdd; }
            set
            {
                // Reference comparison: a notification is raised only when a different DTO
                // instance is assigned.
                if (_sceneObjectToAdd != value)
                {
                    _sceneObjectToAdd = value;
                    NotifyPropertyChanged(nameof(SceneObjectToAdd));
                }
            }
        }

        public LumVisualiserViewModel VisualiserVM
        {
            get { return _visualiserVM; }
            set
            {
                if (_visualiserVM != value)
                {
                    _visualiserVM = value;
                    NotifyPropertyChanged(nameof(VisualiserVM));
                }
            }
        }

        public PropertyGridViewModel PropertyGridVM { get; set; }

        /// <summary>
        /// Null until Activate has created the editing model.
        /// </summary>
        public string LuminaryImagePath => _repositoryLampVM?.Image;
        public Command AddCommand { get; }
        public Command TakeOnAttach { get; }
        public Command Rotate45 { get; }

        /// <summary>
        /// Takes effect only if called before Activate, which is where the stored path is read.
        /// </summary>
        public void SetIesFilePath(string iesFilePath) => _iesFilePathOnLoad = iesFilePath;

        public LCLamp Lamp
        {
            get { return _lamp; }
            set
            {
                // Both commands depend on Lamp being non-null, so their enabled state is
                // re-queried on every assignment, including assigning the same lamp.
                _lamp = value;
                TakeOnAttach.OnCanExecuteChanged();
                Rotate45.OnCanExecuteChanged();
                NotifyPropertyChanged(nameof(Lamp));
            }
        }

        public override void Activate()
        {
            base.Activate();
            // A fresh default repository lamp is built on each activation, so edits from an
            // earlier session are not carried over.
            _repositoryLampVM = new RepositoryLampVM(RepositoryLamp.CreateDefaultRepositoryLamp(),
                _interactionService, (ApplicationSettings)_settingsService.GetSettings(CommonEntities.Enums.SettingsType.Application));
            // Subscribed before the IES path is assigned so that the assignment can reach the
            // handler and build the lamp.
            _repositoryLampVM.PropertyChanged += RepositoryLampVM_PropertyChanged;
            if (!string.IsNullOrEmpty(_iesFilePathOnLoad)) _repositoryLampVM.IesFilePath = _iesFilePathOnLoad;
            PropertyGridVM.SetSelection(_repositoryLampVM, Base.VisualAppearenceTypes.Adding);
            
            string resourceFolder = Path.Combine(LCFileManager.UserRepositoryFolderPath, "Custom");
            // Materials saved earlier in the Custom folder are put in this window's cache, where
            // SaveLuminaryGeometry later collects them; the second result is discarded.
            foreach (var material in _saveLoadMeshService!.LoadMaterials(resourceFolder, out _))
                _logicalTree.ResourceCache.AddMaterial(material);
        }

        public override void Deactivate()
        {
            // The 3D view is shut down and the lamp removed before the caches are cleared, so the
            // next session starts without this session's meshes or materials. The unsubscribe
            // matches the one in Activate, which replaces the editing model.
            base.Deactivate();
            Model3DVM.Deactivate(true);
            RemoveLampFromView();
            _logicalTree.ResourceCache.Meshes.Clear();
            _logicalTree.ResourceCache.Materials.Clear();
            _repositoryLampVM.PropertyChanged -= RepositoryLampVM_PropertyChanged;
            _iesFilePathOnLoad = string.Empty;
        }

        private void InitializeWalls()
        {
            // Guard that keeps the backdrop from being imported and added twice.
            if (_walls != null) return;
            using (var wallsStream = UI.ResourcesEmbedded.ResourceHelper.GetResource("CornellBox.fbx"))
            {
                // Resources must be added to the tree before the entity instance is created from
                // them and registered.
                var wallsData = _sceneObjectImporter.ImportStream(wallsStream, ".fbx");
                _logicalTree.AddResources(wallsData);
                _walls = LCSceneEntityHelper.GetInstance(wallsData);
                _logicalTree.RegisterObject(_walls);
                _logicalTree.AddObjects(_walls);
            }
        }

        /// <summary>
        /// Cycles the IES orientation in 45-degree steps: 315 becomes 360, and a value equal to 360
        /// wraps to 45, so 0 is only ever the starting value. The assignment raises IesOrientation,
        /// which rebuilds the lamp.
        /// </summary>
        private void DoRotate45()
        {
            if (LCMath.NearEqual(_repositoryLampVM.IesOrientation, 360f))
            {
                _repositoryLampVM.IesOrientation = 45f;
                return;
            }
            _repositoryLampVM.IesOrientation += 45f;
        }

        /// <summary>
        /// Toggles attachment. With no lamp held by the view, the current lamp is handed to it.
        /// Otherwise it is released, its pivot is moved to the position from CalculatePosition, its
        /// orientation is reset to identity, and TransformPivots applies the resulting transforms.
        /// </summary>
        private void DoAttach()
        {
            if (Model3DVM.Lamp == null)
            {
                Model3DVM.Lamp = Lamp;
                return;
            }
            var lamp = Model3DVM.Lamp;
            Model3DVM.Lamp = null;
            Pivot pivotPoint = lamp.PivotPoint;
            var bb = lamp.GetBoundingBox();
            pivotPoint.Position = CalculatePosition(bb);
            lamp.PivotPoint.Orientation = Quaternion.Identity;
            var dictionary = new Dictionary<LCSceneObject, CommonEntities.Transforms>
            {
                { lamp, lamp.GetTransforms() }
            };
            _logicalTree.TransformPivots(dictionary);
        }

        private bool CanDoAttach(object obj) => Lamp != null;

        /// <summary>
        /// Example: a box from (-0.5,-0.25,-0.5) to (0.5,0.25,0.5) has diagonal length 1.5 and
        /// half-height 0.25, giving (0, -0.25, 0.5), so larger lamps sit farther from the camera at
        /// z = -1.
        /// </summary>
        private static Vector3 CalculatePosition(BoundingBox boundingBox)
        {
            float zLength = (boundingBox.Maximum - boundingBox.Minimum).Length();
            float bbYAxisHalfWidth = (boundingBox.Maximum.Y - boundingBox.Minimum.Y) / 2;
            return new Vector3(0, -bbYAxisHalfWidth, -1f + zLength);
        }

        /// <summary>
        /// No-op without a lamp. Otherwise the lamp and every descendant scene object are removed,
        /// and both this model's lamp and the view's lamp are cleared.
        /// </summary>
        private void RemoveLampFromView()
        {
            if (Lamp != null)
            {
                List<LCSceneObject> objectsForRemove = Lamp.GetAllLCObjects<LCSceneObject>();
                _logicalTree.RemoveObjects(objectsForRemove.ToArray());
                Lamp = null;
                Model3DVM.Lamp = null;
            }
        }

        private void AddLampToView()
        {
            // Registered before being added, then each logical pixel is given the colour from
            // GetDefaultColors before rendering starts.
            _logicalTree.RegisterObject(Lamp);
            _logicalTree.AddObjects(Lamp);
            _logicalTree.UpdateLampColorId(new List<LCLamp>{ Lamp }, GetDefaultColors(Lamp.LampDescriptor.AddressMapInfo.LogicalPixelsCount));
            _logicalTree.Engine.StartRendering();
        }

        /// <summary>
        /// One Vector4.One entry per logical pixel; a count of 0 yields an empty array.
        /// </summary>
        private static Vector4[] GetDefaultColors(int pixelCount)
        {
            Vector4[] values = new Vector4[pixelCount];
            for (int i = 0; i < values.Length; i++) values[i] = Vector4.One;
            return values;
        }

        private void Model3DEngineInitialized(object sender, EventArgs e)
        {
            // The preview camera ignores user input and looks from z = -1 toward the origin, the
            // frame CalculatePosition assumes.
            _logicalTree.Engine.ActiveViewPort.SetCameraReceiveInput(false);
            _logicalTree.Engine.ActiveViewPort.SetCameraLookFrom(new Vector3(0, 0, -1));
            _logicalTree.Engine.ActiveViewPort.SetCameraLookTo(Vector3.Zero);
        }

        private void LeftMouseClickOnModel3D(object sender, EventArgs e) => DoAttach();

        /// <summary>
        /// Add requires a built lamp, no busy state and a chosen IES file. Its state is re-queried
        /// only at the end of OnModelChanged.
        /// </summary>
        private bool CanAdd(object obj) => Lamp != null && !IsBusy && !string.IsNullOrEmpty(_repositoryLampVM.IesFilePath);

        private void DoAdd()
        {
            // A new Id before saving gives the geometry file and repository entry a fresh
            // identity.
            _repositoryLampVM.Model.Id = Guid.NewGuid();
            AddLampToLocalAppDb();
            _repositoryLampVM.SetLampColors();
            // Copies the saved repository properties onto the lamp and the DTO that may be placed
            // in the scene below.
            _repositoryItemLoader.SetSceneObjectPropertiesFromRepository(Lamp, _repositoryLampVM.Model, SceneObjectToAdd);

            // Direct placement is skipped when an add-entity window is visible, and also when the
            // scene room is not current. The dialog closes with a true result in every case.
            Window visibleAddEntityWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => (x.DataContext is AddEntityDialogVM || x.DataContext is DialogWindows.AddEntityWindow.AddEntityDialogVMNew) && x.IsVisible);
            if (Application.Current.MainWindow != null)
            {
                if (Application.Current.MainWindow.DataContext is MainWindowViewModel mainWindowViewModel)
                {
                    if (visibleAddEntityWindow == null && mainWindowViewModel.RoomManager.CurrentRoomType == Rooms.Scene)
                    {
                        RoomState roomState = mainWindowViewModel.RoomManager.CurrentRoom.RoomState;
                        IModeAnalyzer modeAnalyzer = mainWindowViewModel.RoomManager.CurrentRoom.ModeAnalyzer;
                        ILayerManager layerManager = mainWindowViewModel.LayerManager;
                        var command = new AddSceneObjectCmd(_interactionService, mainWindowViewModel.SceneManager, modeAnalyzer, roomState, layerManager, false);
                        command.AddObject(SceneObjectToAdd, AttachToSurface);
                    }
                }
            }
            DialogResult = true;
        }

        private void AddLampToLocalAppDb()
        {
            // The copy steps run first because they set the lamp's IES path, data folder and
            // images, and the model's images and geometry path, before the model is written to the
            // repository. The XML file is saved right after the entry is added.
            CopyIesFile();
            CopyLuminaryImage();
            SaveLuminaryGeometry();
            _repositoryLampVM.Model.ResourcesFolderPath = LCFileManager.UserRepositoryFolderPath;
            LCApplication.Instance.UserRepositoryManager.AddObjectsToRepository("CustomLuminaries.xml", _repositoryLampVM.Model);
            LCApplication.Instance.UserRepositoryManager.GetRepositoryFileManager("CustomLuminaries.xml").Save();
        }

        private void CopyIesFile()
        {
            // The file is copied into the photometry folder under Custom. The lamp keeps a path
            // relative to LampDataFolderPath, built from the photometry folder of an empty base
            // plus the file name.
            string destinationDirectory = LCFileManager.GetLampPhotometryFolderPath(Path.Combine(LCFileManager.UserRepositoryFolderPath, "Custom"));
            Lamp.IesRelativeFilePath = Path.Combine(LCFileManager.GetLampPhotometryFolderPath(string.Empty), Path.GetFileName(_repositoryLampVM.IesFilePath));
            Lamp.LampDataFolderPath = Path.Combine(LCFileManager.UserRepositoryFolderPath, "Custom");
            LCFileManager.CopyFile(_repositoryLampVM.IesFilePath, destinationDirectory);
        }

        private void CopyLuminaryImage()
        {
            // Without an image nothing is copied and the lamp's images are left as they were.
            if (string.IsNullOrEmpty(_repositoryLampVM.Image)) return;
            string destinationDirectory = LCFileManager.GetLampImagesFolderPath(Path.Combine(LCFileManager.UserRepositoryFolderPath, "Custom"));
            LCFileManager.CopyFile(_repositoryLampVM.Image, destinationDirectory);
            string relativePath = Path.Combine(LCFileManager.GetLampImagesFolderPath(string.Empty), Path.GetFileName(_repositoryLampVM.Image));
            Lamp.LampImages = new List<string> {relativePath};
            // The model and the lamp end up sharing the same one-entry list.
            _repositoryLampVM.Model.Images = Lamp.LampImages;
        }

        private void SaveLuminaryGeometry()
        {
            // Every scene entity in the lamp is written to a file named by the model Id with the
            // .lcn extension in the Custom folder. The model records that path relative to the
            // user repository folder.
            List<LCSceneEntity> geometryObjects = Lamp.GetAllLCObjects<LCSceneEntity>();
            string primitiveDataPath = Path.Combine(LCFileManager.UserRepositoryFolderPath, "Custom");
            string fileName = $"{_repositoryLampVM.Model.Id}.lcn";
            string fullPath = Path.Combine(primitiveDataPath, fileName);
            _saveLoadSceneObject.SaveSceneObject(geometryObjects.ToArray(), primitiveDataPath, fullPath, false);
            _repositoryLampVM.Model.PrimitiveDataPath = LCFileManager.MakeRelativePath(LCFileManager.UserRepositoryFolderPath, fullPath);
            // Saved materials are the DTO's own plus every material currently in this window's
            // resource cache, including those loaded at Activate.
            List<LCMaterial> materials = SceneObjectToAdd.Materials.ToList();
            materials.AddRange(_logicalTree.ResourceCache.GetMaterials());
            _saveLoadMeshService!.SaveMeshes(SceneObjectToAdd.Geometry, primitiveDataPath);
            _saveLoadMeshService.SaveMaterials(materials, primitiveDataPath);
        }

        /// <summary>
        /// Routes each editing-model change to the cheapest update. Shape, size, pixel and emission
        /// changes rebuild the lamp with sizeFromIes false, so the user's dimensions win. Scale and
        /// units only rescale. Other properties reapply repository data to the existing lamp.
        /// </summary>
        private void RepositoryLampVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A null name cannot be routed, so it is only logged.
                case null: LogManager.GetCurrentClassLogger().Error("PropertyName == null"); return;
                case nameof(RepositoryLampVM.IesFilePath): IesFileChanged(); return;
                case nameof(RepositoryLampVM.FbxFilePath): FbxFilePathChanged(); return;
                case nameof(RepositoryLampVM.Width): case nameof(RepositoryLampVM.Shape): case nameof(RepositoryLampVM.Height): case nameof(RepositoryLampVM.Length): case nameof(RepositoryLampVM.PixelCount): case nameof(RepositoryLampVM.EmissionType):
                    OnModelChanged(_repositoryLampVM.FbxFilePath, false);
                    break;
                case nameof(RepositoryLampVM.Scale): case nameof(RepositoryLampVM.MeasurementUnits):
                    if (Lamp == null) return;
                    // Uniform scale is the user scale times the unit factor, so a scale of 2 with
                    // factor f gives (2f, 2f, 2f). It is then pushed to the scene with the lamp's
                    // current position and orientation.
                    Lamp.OriginalScale = new Vector3((float)(_repositoryLampVM.Scale * Model.Helper.UnitsToDouble[_repositoryLampVM.MeasurementUnits]));
                    _logicalTree.TransformObjects(new Dictionary<LCSceneObject, CommonEntities.Transforms> { { Lamp, new CommonEntities.Transforms(Lamp.Position, Lamp.Orientation, Lamp.Scale) } });
                    return;
                case nameof(RepositoryLampVM.LightSurface):
                    // The embedded standard mesh depends on the light surface (line or not), so
                    // without a model file the geometry is rebuilt; with a file only the
                    // properties are reapplied.
                    if (string.IsNullOrEmpty(_repositoryLampVM.FbxFilePath)) { OnModelChanged(_repositoryLampVM.FbxFilePath, false); return; }
                    ReapplyLampProperties();
                    return;
                case nameof(RepositoryLampVM.IesOrientation):
                    // Global transforms are captured before the rebuild and restored on the new
                    // lamp's pivot afterwards, so rotating the IES data does not move the lamp.
                    CommonEntities.Transforms globalTransforms = CommonEntities.Transforms.Identity();
                    if (Lamp != null) globalTransforms = Lamp.GetGlobalTransforms();
                    OnModelChanged(_repositoryLampVM.FbxFilePath, false);
                    if (Lamp != null) _logicalTree.TransformPivots(new Dictionary<LCSceneObject, CommonEntities.Transforms> { { Lamp, globalTransforms } });
                    return;
                case nameof(RepositoryLampVM.Image): NotifyPropertyChanged(nameof(LuminaryImagePath)); return;
                default: ReapplyLampProperties(); break;
            }
        }

        private void ReapplyLampProperties()
        {
            // The same lamp object is kept: removing it from the view clears Lamp, so it is
            // restored before being re-added with a new Id and reapplied properties.
            if (Lamp == null) return; LCLamp lampForUpdate = Lamp; RemoveLampFromView(); Lamp = lampForUpdate;
            _repositoryLampVM.Model.Id = Guid.NewGuid();
            _repositoryItemLoader.SetSceneObjectPropertiesFromRepository(Lamp, _repositoryLampVM.Model, SceneObjectToAdd);
            AddLampToView();
        }

        /// <summary>
        /// Rebuilds the lamp: the 3D view and walls are initialized while _activated is false, and
        /// geometry is loaded and wrapped into a fresh LCLamp. The IES file is applied, the old
        /// lamp is replaced and the new one is shown. sizeFromIes selects IES dimensions over the
        /// user's for the standard mesh.
        /// </summary>
        private void OnModelChanged(string modelFilePath, bool sizeFromIes = true)
        {
            if (!_activated) { Model3DVM.Initialize(); Model3DVM.Activate(); InitializeWalls(); }
            SceneEntityData.SaveLoadDto saveLoadArgs = GetLampGeometry(modelFilePath);
            LCSceneEntity lampSceneEntity = saveLoadArgs.SaveLoadObjects.OfType<LCSceneEntity>().FirstOrDefault();
            // With no scene entity in the imported data, nothing changes and the previous lamp
            // stays.
            if (lampSceneEntity == null) return;
            // The DTO's object list is replaced by the single lamp wrapper, which owns the entity
            // as a child.
            saveLoadArgs.SaveLoadObjects.Clear();
            LCLamp customLamp = GetCustomLamp(lampSceneEntity);
            saveLoadArgs.SaveLoadObjects.Add(customLamp);
            // A failed IES import clears the IES path, so the show step at the end of this method
            // is then skipped.
            if (!string.IsNullOrEmpty(_repositoryLampVM.IesFilePath)) ChangeIesFile(customLamp, _repositoryLampVM.IesOrientation);
            if (string.IsNullOrEmpty(modelFilePath))
            {
                Vector3 size;
                float length = sizeFromIes ? customLamp.Luminary.Geometry.Length : _repositoryLampVM.Length;
                float height = sizeFromIes ? customLamp.Luminary.Geometry.Height : _repositoryLampVM.Height;
                float width = sizeFromIes ? customLamp.Luminary.Geometry.Width : _repositoryLampVM.Width;
                // Zero dimensions are replaced by 0.1 so the mesh is never scaled flat.
                if (LCMath.IsZero(length)) length = 0.1f; if (LCMath.IsZero(height)) height = 0.1f; if (LCMath.IsZero(width)) width = 0.1f;
                // IES sizes are sorted so the longest goes to X, the shortest to Y and the middle
                // one to Z. Example: width 0.6, height 0.05, length 1.2 sort to [0.05, 0.6, 1.2],
                // giving (1.2, 0.05, 0.6).
                if (sizeFromIes)
                {
                    float[] values = { width, height, length };
                    Array.Sort(values);
                    size = new Vector3(values[2], values[0], values[1]);
                }
                else size = new Vector3(width, height, length);
                customLamp.Children.ForEach(x => x.OriginalScale = size);
            }
            _repositoryLampVM.Model.Id = Guid.NewGuid();
            _repositoryItemLoader.SetSceneObjectPropertiesFromRepository(customLamp, _repositoryLampVM.Model, saveLoadArgs);
            RemoveLampFromView();
            Lamp = customLamp;
            SceneObjectToAdd = saveLoadArgs;
            // The lamp is shown only once an IES file is set; until then it exists only as Lamp
            // and SceneObjectToAdd.
            if (!string.IsNullOrEmpty(_repositoryLampVM.IesFilePath)) AddLampToView();
            AddCommand.OnCanExecuteChanged();
        }

        private void FbxFilePathChanged()
        {
            // Unsubscribed while sizes are written back, so each assignment does not trigger
            // another rebuild with the user's dimensions.
            _repositoryLampVM.PropertyChanged -= RepositoryLampVM_PropertyChanged;
            OnModelChanged(_repositoryLampVM.FbxFilePath);
            // The model's measured size is copied into the editable fields as X to width, Y to
            // height and Z to length.
            var size = Lamp.GetSize();
            _repositoryLampVM.Width = size.X; _repositoryLampVM.Height = size.Y; _repositoryLampVM.Length = size.Z;
            _repositoryLampVM.PropertyChanged += RepositoryLampVM_PropertyChanged;
        }

        private void IesFileChanged()
        {
            // Unsubscribed so that filling manufacturer, name, series, dimensions, flux and power
            // from the IES data does not rebuild or reapply the lamp once per field.
            _repositoryLampVM.PropertyChanged -= RepositoryLampVM_PropertyChanged;
            OnModelChanged(_repositoryLampVM.FbxFilePath);
            var size = Lamp.GetSize();
            _repositoryLampVM.Manufacture = Lamp.Luminary.Manufacturer?.Trim(); _repositoryLampVM.Name = Lamp.Luminary.Definition.Luminaire?.Trim(); _repositoryLampVM.Series = Lamp.Luminary.Definition.Lumcat?.Trim();
            _repositoryLampVM.Height = size.Y; _repositoryLampVM.Length = size.Z; _repositoryLampVM.Width = size.X; _repositoryLampVM.LightFlux = Lamp.Luminary.Photometry.Flux; _repositoryLampVM.Power = Lamp.Luminary.Power;
            _repositoryLampVM.PropertyChanged += RepositoryLampVM_PropertyChanged;
        }

        /// <summary>
        /// Wraps the entity in an LCLamp at the entity's global position, orientation and scale,
        /// with user scale one. Children are reparented to it. It gets one logical pixel, three
        /// colour channels and default optics.
        /// </summary>
        private LCLamp GetCustomLamp(LCSceneEntity lampSceneEntity)
        {
            var globalTransforms = lampSceneEntity.GetGlobalTransforms();
            var customLamp = new LCLamp(lampSceneEntity) { PivotPoint = { Position = globalTransforms.Position, Orientation = globalTransforms.Orientation }, OriginalScale = globalTransforms.Scale, UserScale = Vector3.One };
            customLamp.Children.ForEach(x => x.Parent = customLamp);
            customLamp.IsAlwaysFixed = false;
            var desc = new LCLampDescriptor { AddressMapInfo = { LogicalPixelsCount = 1 } };
            desc.Colors.Add(new LampColor("R_650")); desc.Colors.Add(new LampColor("G_525")); desc.Colors.Add(new LampColor("B_460"));
            var opt = new Optical { GlassType = GlassTypes.Matte, LightSurface = LightSurfaces.UnderObjectOnly, EmissionType = EmissionTypes.DirectView };
            desc.Optical = opt; customLamp.LampDescriptor = desc;
            return customLamp;
        }

        private void ChangeIesFile(LCLamp lamp, double rotation)
        {
            // A null import is turned into an exception so both failure kinds take the same path.
            // The full source path stored here is replaced by a relative one in CopyIesFile.
            try { lamp.Luminary = _luminaryConverter.ImportFile(_repositoryLampVM.IesFilePath) ?? throw new InvalidDataException(_repositoryLampVM.IesFilePath); lamp.IesRelativeFilePath = _repositoryLampVM.IesFilePath; }
            catch (Exception ex) { LogManager.GetCurrentClassLogger().Info(ex); _interactionService.ShowErrorBox(Resources.IesParseException, Resources.Error); _repositoryLampVM.IesFilePath = string.Empty; VisualiserVM = null; return; }
            // The visualiser shows the imported luminary at the given IES orientation.
            VisualiserVM = new LumVisualiserViewModel(lamp.Luminary, rotation);
        }

        private SceneEntityData.SaveLoadDto GetLampGeometry(string modelFilePath)
        {
            LCModelData lampModelData;
            if (string.IsNullOrEmpty(modelFilePath))
            {
                string standardLuminaryName;
                // Standard mesh choice: a line light surface uses the line mesh, otherwise a round
                // shape uses the cylinder and any other shape the box.
                if (_repositoryLampVM.LightSurface == LightSurfaces.Line) standardLuminaryName = "custom_line_lamp.fbx";
                else standardLuminaryName = _repositoryLampVM.Shape == LampShape.Round ? "custom_lamp_cyl.fbx" : "custom_lamp.fbx";
                using (var lampStream = UI.ResourcesEmbedded.ResourceHelper.GetResource(standardLuminaryName)) { lampModelData = _sceneObjectImporter.ImportStream(lampStream, ".fbx"); }
            }
            else lampModelData = _sceneObjectImporter.ImportFile(modelFilePath);
            foreach (LCDrawingDataNode node in lampModelData.RootNode.GetAllChildren())
            {
                // Only nodes carrying a mesh get a description built from the current emission
                // type, light surface, shape and pixel count.
                if (node.DrawingData?.Mesh == null) continue;
                MeshHelper.SetMeshDescription(node, lampModelData, _repositoryLampVM.EmissionType, _repositoryLampVM.LightSurface, _repositoryLampVM.Shape, _repositoryLampVM.PixelCount);
            }
            // Resources are added to this window's tree before the entity is instanced. The entity
            // is marked fixed, and all its scene objects go into the returned DTO along with the
            // imported meshes and materials.
            _logicalTree.AddResources(lampModelData);
            var lampSceneEntity = LCSceneEntityHelper.GetInstance(lampModelData);
            lampSceneEntity.IsFixed = true;
            var lampObjects = lampSceneEntity.GetAllLCObjects<LCSceneObject>().Cast<ISaveLoad>().ToList();
            return new SceneEntityData.SaveLoadDto { SaveLoadObjects = lampObjects, Geometry = lampModelData.Meshes, Materials = lampModelData.Materials };
        }
    }
}
