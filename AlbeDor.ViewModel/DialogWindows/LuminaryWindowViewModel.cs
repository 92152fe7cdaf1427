/*
 * Runs a dialog for choosing a luminaire. Three repository lists (catalog lamps, custom lamps and
 * recent lamps) pass their selection into a separate scene, where the chosen lamp is rendered in a
 * 3D view in front of walls imported from an embedded FBX resource. A selection change goes
 * through SetLamp: it clears the previous scene, reloads the walls, places the lamp and fills the
 * visualiser, image path and property grid, then starts the engine. Clicks in the 3D view switch
 * the lamp between being held by the graphic view model and being put back in the scene. A
 * multi-selection enables an export that copies lamp files, meshes, images and materials into a
 * new catalog folder described by an XML repository file.
 */
using DevExpress.Mvvm;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Core.Services.RepositoryManager;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Utils;
using AlbeDor.UI.ResourcesEmbedded;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.DialogWindows.Settings;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Numerics;

using static AlbeDor.Model.LCApplication;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class LuminaryWindowViewModel : BusyViewModel, ILuminaryWindowViewModel, ISelectObject
    {
        /// <summary>
        /// The camera sits at z = -1 looking at the origin, and CalculatePosition measures its z
        /// offsets from this same value.
        /// </summary>
        private const float CameraZCoordinate = -1;

        public event EventHandler SelectedObjectChanged;

        public BaseSettingsVM EnvironmentSettingsVM { get; set; }

        public LumVisualiserViewModel VisualiserVM { get; set; }

        public LuminaryGraphicViewModel Model3DVM { get; set; }

        public PropertyGridViewModel PropertyGridVM { get; set; }

        private IRepositoryViewModel _repositoryVM;
        public IRepositoryViewModel RepositoryVM
        {
            get => _repositoryVM;
            // The lamp filter and the semicolon-separated column list are set before the reload,
            // so the reload and the series filter use them. Subscribing hooks the
            // single-selection, multi-selection and busy events to this view model.
            set
            {
                if (_repositoryVM != value)
                {
                    _repositoryVM = value;
                    _repositoryVM.Filter = ItemType.Lamp;
                    _repositoryVM.ColumnNames = "ManufactureName;Serie;Type;Voltage;Power;LightFlux;Weight;Size;Shape;EmissionType;ColorScheme;PixelCount";
                    _repositoryVM.ReloadSourceItems();
                    _repositoryVM.FullFilterBySeries();
                    Subscribe(_repositoryVM);
                    NotifyPropertyChanged(nameof(RepositoryVM));
                }
            }
        }

        private IRepositoryViewModel _customLuminariesRepositoryVM;
        public IRepositoryViewModel CustomLuminariesRepositoryVM
        {
            get => _customLuminariesRepositoryVM;
            set
            {
                if (_customLuminariesRepositoryVM != value)
                {
                    _customLuminariesRepositoryVM = value;
                    _customLuminariesRepositoryVM.Filter = ItemType.CustomLamps;
                    _customLuminariesRepositoryVM.ColumnNames = "ManufactureName;Serie;Type;Voltage;Power;LightFlux;Weight;Size;Shape;EmissionType;ColorScheme;PixelCount";
                    _customLuminariesRepositoryVM.ReloadSourceItems();
                    _customLuminariesRepositoryVM.FullFilterBySeries();
                    Subscribe(_customLuminariesRepositoryVM);
                    NotifyPropertyChanged(nameof(CustomLuminariesRepositoryVM));
                }
            }
        }

        private IRepositoryViewModel _recentRepositoryVM;
        public IRepositoryViewModel RecentRepositoryVM
        {
            get => _recentRepositoryVM;
            // Application settings are handed over before the reload, and this list gets no series
            // filtering, unlike the other two.
            set
            {
                if (_recentRepositoryVM != value)
                {
                    _recentRepositoryVM = value;
                    _recentRepositoryVM.ApplicationSettings = _applicationSettings;
                    _recentRepositoryVM.Filter = ItemType.RecentLamps;
                    _recentRepositoryVM.ColumnNames = "ManufactureName;Serie;Type;Voltage;Power;LightFlux;Weight;Size;Shape;EmissionType;ColorScheme;PixelCount";
                    _recentRepositoryVM.ReloadSourceItems();
                    Subscribe(_recentRepositoryVM);
                    NotifyPropertyChanged(nameof(RecentRepositoryVM));
                }
            }
        }

        public SaveLoadDto SelectedEntity { get; set; }

        public string LuminaryImagePath { get; set; }

        private int _selectedTabIndex = 0;
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                if (_selectedTabIndex == value) return;
                _selectedTabIndex = value;
                NotifyPropertyChanged(nameof(SelectedTabIndex));
            }
        }

        private readonly IImportSceneObject _sceneObjectImporter;
        private readonly ITreeVMFactory _treeVmFactory;
        private readonly SceneManager _logicalTree;
        private readonly ApplicationSettings _applicationSettings;
        private readonly ISaveLoadMeshService _saveLoadMeshService;
        private readonly IInteractionService _interactionService;

        private LCSceneEntity _walls;
        private LCModelData _modelData;

        /// <summary>
        /// The scene belongs to the LuminaryWindow logical tree. TakeOnAttach is enabled only while
        /// a subject is selected. ExportCommand is enabled only while the multi-selection holds at
        /// least one RepositoryLamp. Changes to the global user repository reload the custom lamp
        /// list.
        /// </summary>
        public LuminaryWindowViewModel(ILogicalTreeService logicalTreeService, ITreeVMFactory treeVmFactory,
            ISettingsService settingsService, IProjectManager projectManager, IImportSceneObject sceneObjectImporter, IInteractionService interactionService, ISaveLoadMeshService saveLoadMeshService)
        {
            this._treeVmFactory = treeVmFactory ?? throw new ArgumentNullException(nameof(treeVmFactory));
            this._sceneObjectImporter = sceneObjectImporter ?? throw new ArgumentNullException(nameof(sceneObjectImporter));
            _logicalTree = logicalTreeService.GetLogicalTree(LogicalTreeType.LuminaryWindow);
            _applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);
            _saveLoadMeshService = saveLoadMeshService;
            _interactionService = interactionService;

            Model3DVM = new LuminaryGraphicViewModel(this._logicalTree, projectManager);
            Model3DVM.EngineInitialized += Model3DEngineInitialized;
            Model3DVM.LeftMouseClick += Model3DVMOnLeftMouseClick ;
            PropertyGridVM = new PropertyGridViewModel();
            _takeOnAttach = new Command(DoAttach, CanDoAttach);

            ExportCommand = new Command(ExportLamps, _ => _selectedRepositoryLamps != null && _selectedRepositoryLamps.Count > 0);
            Instance.UserRepositoryManager.Changed += UserRepositoryManagerOnChanged;
        }

        /// <summary>
        /// Every left click in the 3D view toggles the attach state, whether or not a lamp is
        /// selected.
        /// </summary>
        private void Model3DVMOnLeftMouseClick(object sender, EventArgs e)
        {
            DoAttach();
        }

        private SaveLoadDto _selectedSubject;
        private List<RepositoryLamp> _selectedRepositoryLamps;

        private readonly Command _takeOnAttach;
        public System.Windows.Input.ICommand TakeOnAttach
        {
            get { return _takeOnAttach; }
        }

        public Command ExportCommand { get; }

        public void ViewLoaded()
        {
        }

        public void Activate()
        {
            OnActivating();
        }

        public void Deactivate()
        {
            Model3DVM.Deactivate(false);
        }

        private void Subscribe(IRepositoryViewModel repositoryViewModel)
        {
            repositoryViewModel.SelectionChanged += RepositoryVM_SelectionChanged;
            repositoryViewModel.SelectedItemsChanged += RepositoryVM_SelectedItemsChanged;
            repositoryViewModel.BusyChanged += RepositoryVMBusyChanged;
        }

        private void Unsubscribe()
        {
            List<IRepositoryViewModel> repositoryVmList = [_repositoryVM, _customLuminariesRepositoryVM, _recentRepositoryVM];
            foreach (IRepositoryViewModel repositoryVM in repositoryVmList)
            {
                repositoryVM.SelectionChanged -= RepositoryVM_SelectionChanged;
                repositoryVM.SelectedItemsChanged -= RepositoryVM_SelectedItemsChanged;
                repositoryVM.BusyChanged -= RepositoryVMBusyChanged;
            }
        }

        private bool IsPreviewEnabled()
        {
            return _applicationSettings.Preview3DObjectsEnabled;
        }

        /// <summary>
        /// This is a two-state toggle keyed on Model3DVM.Lamp. When it is empty, the first LCLamp
        /// of the selected subject is handed to the 3D view. Otherwise the lamp is released and its
        /// pivot is reset, and the new transform is pushed to the logical tree.
        /// </summary>
        private void DoAttach()
        {
            // Attach Object To Point
            LCLamp lamp;
            if (Model3DVM.Lamp == null)
            {
                // A left click in the 3D view reaches this method without CanDoAttach, so a
                // missing selection is ignored here.
                if (_selectedSubject == null)
                {
                    return;
                }

                lamp = _selectedSubject.SaveLoadObjects.OfType<LCLamp>().FirstOrDefault();
                Model3DVM.Lamp = lamp;
            }
            else
            {
                lamp = Model3DVM.Lamp;
                Model3DVM.Lamp = null;

                // This uses the plain CalculatePosition result, whereas SetLamp adds 0.5 to z. For
                // a diagonal d, SetLamp places the lamp at z = -1 + d + 0.5, and a lamp put back
                // here lands at z = -1 + d, 0.5 nearer the camera.
                Pivot pivot = lamp.PivotPoint;
                pivot.Position = CalculatePosition(lamp.GetBoundingBox());
                lamp.PivotPoint.Orientation = Quaternion.Identity;
                var dictionary = new Dictionary<LCSceneObject, Transforms>
                {
                    { lamp, lamp.GetTransforms() }
                };

                _logicalTree.TransformPivots(dictionary);
            }
        }

        private bool CanDoAttach(object obj)
        {
            return _selectedSubject != null;
        }

        /// <summary>
        /// Camera input is turned off, so the user cannot orbit and the view stays fixed from (0,
        /// 0, -1) toward the origin.
        /// </summary>
        private void Model3DEngineInitialized(object sender, EventArgs e)
        {
            _logicalTree.Engine.ActiveViewPort.SetCameraReceiveInput(false);
            _logicalTree.Engine.ActiveViewPort.SetCameraLookFrom(new Vector3(0, 0, CameraZCoordinate));
            _logicalTree.Engine.ActiveViewPort.SetCameraLookTo(Vector3.Zero);
        }

        /// <summary>
        /// RemoveAllObjects also removes the walls, so LoadWalls adds them again for every new
        /// selection. A null dto clears the lamp, the visualiser and the property grid. Every
        /// caller in this file keeps notify true.
        /// </summary>
        private void SetLamp(SaveLoadDto saveLoadDto, bool notify = true)
        {
            if (_selectedSubject != null)
            {
                var prevLamps = _selectedSubject.SaveLoadObjects.OfType<LCLamp>().ToList();
                _logicalTree.RemoveObjects(prevLamps.ToArray());
                prevLamps.ForEach(x => { x.ResetLuminarySurfaceInstanceIds(); });
                _logicalTree.RemoveAllObjects();
            }

            _selectedSubject = saveLoadDto;
            SelectedEntity   = _selectedSubject;
            if (_selectedSubject != null)
            {
                var selectedLamp = _selectedSubject.SaveLoadObjects.OfType<LCLamp>().FirstOrDefault();
                LoadWalls();

                _logicalTree.RegisterObject(selectedLamp);
                Pivot pivot = selectedLamp.PivotPoint;
                // Subtracting (0, 0, -0.5) adds 0.5 to z. For a box from (-0.5, 0, -0.5) to (0.5,
                // 2, 0.5), the diagonal is √6 ≈ 2.449 and the half height is 1. CalculatePosition
                // returns (0, -1, 1.449), and this line makes it (0, -1, 1.949).
                Vector3 position = CalculatePosition(selectedLamp.GetBoundingBox()) - new Vector3(0, 0, -0.5f);
                pivot.Position = position;

                // With preview off, the lamp is registered and positioned but its geometry is
                // neither added nor shown.
                if (IsPreviewEnabled())
                {
                    _logicalTree.AddResources(_selectedSubject.Geometry, _selectedSubject.Materials);
                    _logicalTree.AddObjects(selectedLamp);
                }

                // Each logical pixel of the lamp starts with the colour (1, 1, 1, 1).
                _logicalTree.UpdateLampColorId(new List<LCLamp> { selectedLamp }, GetDefaultColors(selectedLamp.LampDescriptor.AddressMapInfo.LogicalPixelsCount));
                selectedLamp.ResetLuminarySurfaceInstanceIds();

                // Only the first image is shown. With no data folder or no images, the path is
                // empty.
                if (string.IsNullOrEmpty(selectedLamp.LampDataFolderPath) || !selectedLamp.LampImages.Any())
                {
                    LuminaryImagePath = string.Empty;
                }
                else
                {
                    LuminaryImagePath = Path.Combine(selectedLamp.LampDataFolderPath, selectedLamp.LampImages[0]);
                }

                VisualiserVM = new LumVisualiserViewModel(selectedLamp.Luminary);
                UpdatePropertyGrid(_treeVmFactory.GetViewModel(selectedLamp));
            }
            else
            {
                Model3DVM.Lamp = null;
                VisualiserVM = null;
                UpdatePropertyGrid(null);
            }

            if (notify)
            {
                NotifyPropertiesChanged(nameof(Model3DVM), nameof(VisualiserVM), nameof(LuminaryImagePath));
            }

            // The engine is started on every call, including when the selection was cleared.
            _logicalTree.StartEngine();

            // Invoke raises CanExecuteChanged for TakeOnAttach synchronously on the UI dispatcher
            // before listeners hear of the new selection.
            System.Windows.Application.Current.Dispatcher.Invoke(_takeOnAttach.OnCanExecuteChanged);
            OnSelectedObjectChanged();
        }

        /// <summary>
        /// A pixel count of 0 yields an empty array. A negative count makes the array allocation
        /// throw.
        /// </summary>
        private static Vector4[] GetDefaultColors(int pixelCount)
        {
            var defaultColors = new Vector4[pixelCount];
            for (var i = 0; i < defaultColors.Length; i++)
            {
                defaultColors[i] = Vector4.One;
            }

            return defaultColors;
        }

        private void UpdatePropertyGrid(IVisualAppearence visualAppearance)
        {
            PropertyGridVM.SetSelection(visualAppearance, VisualAppearenceTypes.Adding);
        }

        /// <summary>
        /// The lamp is centred on x and lowered by half its height. It is then pushed away from the
        /// camera by its full bounding-box diagonal, so larger lamps sit farther back and still fit
        /// the fixed view.
        /// </summary>
        private Vector3 CalculatePosition(in BoundingBox boundingBox)
        {
            var diagonalLen = (boundingBox.Maximum - boundingBox.Minimum).Length();
            var halfHeight = (boundingBox.Maximum.Y - boundingBox.Minimum.Y) / 2.0f;
            return new Vector3(0, -halfHeight, CameraZCoordinate + diagonalLen);
        }

        private void InitializeWalls()
        {
            if (_walls == null)
            {
                LoadWalls();
            }
        }

        /// <summary>
        /// A sender that is not a SaveLoadDto becomes null, which clears the current lamp through
        /// SetLamp.
        /// </summary>
        private void RepositoryVM_SelectionChanged(object obj, EventArgs e)
        {
            var saveLoadDto = obj as SaveLoadDto;
            SetLamp(saveLoadDto);
        }

        /// <summary>
        /// Only RepositoryLamp models are kept, so other item types never reach the export. The
        /// export command is then re-queried.
        /// </summary>
        private void RepositoryVM_SelectedItemsChanged(List<RepositoryItemVM> selectedItems)
        {
            _selectedRepositoryLamps = selectedItems.Select(x => x.Model).OfType<RepositoryLamp>().ToList();
            ExportCommand.OnCanExecuteChanged();
        }

        /// <summary>
        /// The FBX import runs only once and is cached in _modelData. Each call still opens the
        /// resource stream, adds the resources and registers and adds a fresh wall entity instance.
        /// </summary>
        private void LoadWalls()
        {
            using (Stream resource = ResourceHelper.GetResource("CornellBox.fbx"))
            {
                _modelData ??= _sceneObjectImporter.ImportStream(resource, ".fbx");
                _logicalTree.AddResources(_modelData);
                LCSceneEntity sceneEntity = LCSceneEntityHelper.GetInstance(_modelData);
                _logicalTree.RegisterObject(sceneEntity);
                _logicalTree.AddObjects(sceneEntity);
            }
        }

        private void OnActivating()
        {
            Model3DVM.Initialize();
            Model3DVM.Activate();
        }

        /// <summary>
        /// The id is compared as a string, ignoring case. The catalog list is searched before the
        /// custom list, and the first match is placed at the start of the recent list. With no
        /// match, nothing changes.
        /// </summary>
        public void AddToRecent(string id)
        {
            List<IRepositoryViewModel> viewModels = [_repositoryVM, _customLuminariesRepositoryVM];

            foreach (IRepositoryViewModel repositoryViewModel in viewModels)
            {
                var item = repositoryViewModel.SourceItems.FirstOrDefault(x => x.Id.ToString().Equals(id, StringComparison.InvariantCultureIgnoreCase));
                if (item != null)
                {
                    RecentRepositoryVM.AddToStart(item);
                    break;
                }
            }
        }

        private void OnSelectedObjectChanged()
        {
            SelectedObjectChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The handler is attached to all three lists but always reads the catalog list's busy
        /// state. The dialog and the 3D loading indicator are therefore driven by that list alone.
        /// </summary>
        private void RepositoryVMBusyChanged(object sender, EventArgs e)
        {
            IsBusy = _repositoryVM.IsBusy;
            Model3DVM.IsLoading= _repositoryVM.IsBusy;
        }

        /// <summary>
        /// The index is read before the reload because the reload replaces SourceItems. After an
        /// add, the last item is selected. After a removal, the item just before the old position
        /// is selected: a selection at index 3 moves to the new item 2. An old index of 0, or -1
        /// when nothing was found, leaves the selection to the reload.
        /// </summary>
        private void UserRepositoryManagerOnChanged(bool isAdded)
        {
            var index = CustomLuminariesRepositoryVM.SourceItems.IndexOf(CustomLuminariesRepositoryVM.SelectedItem);
            CustomLuminariesRepositoryVM.ReloadSourceItems();

            if (isAdded)
            {
                CustomLuminariesRepositoryVM.SelectedItem = CustomLuminariesRepositoryVM.SourceItems.LastOrDefault();
            }
            else
            {
                if (index > 0 && CustomLuminariesRepositoryVM.SourceItems.Count > index - 1)
                {
                    CustomLuminariesRepositoryVM.SelectedItem = CustomLuminariesRepositoryVM.SourceItems[index - 1];
                }
            }
        }

        /// <summary>
        /// The folder chosen in the dialog is passed to the callback. There a blank catalog name
        /// ends the export silently, and a name that is not a valid file name shows an error and
        /// also ends it.
        /// </summary>
        private void ExportLamps()
        {
            _interactionService.ShowSelectFolderDialog((destinationPath) =>
            {
                string catalogName = _interactionService.ShowRenameDialog(Resources.Luminaries, Resources.LuminaireCatalog);
                if (string.IsNullOrWhiteSpace(catalogName))
                    return;

                    if (!LCFileManager.IsFileNameValid(catalogName))
                    {
                        _interactionService.ShowErrorBox(Resources.IncorectFileName, Resources.ApplicationName);
                        return;
                    }

                OnExportLamps(destinationPath, catalogName, _selectedRepositoryLamps);
            });
        }

        /// <summary>
        /// The export runs only into an empty folder, and any other folder gets a warning instead.
        /// Files go to destinationPath/catalogName, while the XML repository file is written to
        /// destinationPath itself.
        /// </summary>
        private void OnExportLamps(string destinationPath, string catalogName, List<RepositoryLamp> lamps)
        {
            if (!LCFileManager.IsDirectoryEmpty(destinationPath))
            {
                _interactionService.ShowWarningBox(Resources.ExportLampsMessage, Resources.ApplicationName, MessageWindowButtons.OK);
                return;
            }

            // The HashSet collects materials shared by several lamps, so under LCMaterial equality
            // each is saved only once.
            HashSet<LCMaterial> materials = new HashSet<LCMaterial>();
            string fullPath = Path.Combine(destinationPath, catalogName);
            List<RepositoryItem> repositoryItems = new List<RepositoryItem>();
            foreach (var lamp in lamps)
            {
                // This is the folder holding the primitive data file. Mesh and image files are
                // looked up relative to it.
                string instancePath = Path.Combine(lamp.ResourcesFolderPath, Path.GetDirectoryName(lamp.PrimitiveDataPath));
                var lampSaveLoad = Instance.RepositoryItemLoader.GetSceneObject(lamp, lamp.ResourcesFolderPath);
                var lampObject = lampSaveLoad.SaveLoadObjects.OfType<LCLamp>().FirstOrDefault();
                // A repository lamp whose scene object holds no LCLamp is skipped, with nothing
                // copied and no entry written.
                if (lampObject != null)
                {
                    LCFileManager.CopyFile(Path.Combine(lamp.ResourcesFolderPath, lamp.PrimitiveDataPath), fullPath);

                    // The IES file is copied into a folder that mirrors its relative path under
                    // the catalog folder, so the relative path still resolves after export.
                    string iesFilePath = Path.Combine(fullPath, lampObject.IesRelativeFilePath);
                    LCFileManager.CopyFile(lampObject.IesFileFullPath, Path.GetDirectoryName(iesFilePath));

                    foreach (LCMesh geometry in lampSaveLoad.Geometry)
                    {
                        // Each mesh is stored as a file named by its geometry Id with the .lcez
                        // extension.
                        string sourceMesh = LCFileManager.GetMeshInstanceFolderPath(instancePath, $"{geometry.Id}{".lcez"}");
                        string destinationFolder = LCFileManager.GetMeshesFolderPath(fullPath);
                        LCFileManager.CopyFile(sourceMesh, destinationFolder);
                    }

                    foreach (var material in lampSaveLoad.Materials)
                    {
                        materials.Add(material);
                    }

                    var images = lamp.Images.FirstOrDefault();
                    if (!string.IsNullOrEmpty(images))
                    {
                        LCFileManager.CopyFile(Path.Combine(instancePath, images), LCFileManager.GetLampImagesFolderPath(fullPath));
                    }

                    // The clone keeps the source repository item's path unchanged. The exported
                    // path becomes catalogName/fileName, relative to destinationPath, where the
                    // XML is written.
                    var item = lamp.Clone();
                    item.PrimitiveDataPath = Path.Combine(catalogName, Path.GetFileName(item.PrimitiveDataPath));
                    repositoryItems.Add(item);
                }
            }

            // The materials are saved once, after all lamps are processed. The new directory
            // manager writes catalogName.xml listing every copied lamp.
            _saveLoadMeshService.SaveMaterials(materials.ToList(), fullPath);
            var repositoryManager = new Core.Services.RepositoryManager.Manager.RepositoryDirectoryManager { DbDirectoryPath = destinationPath };
            repositoryManager.AddObjectsToRepository(catalogName + ".xml", repositoryItems.ToArray());
            repositoryManager.Save();
        }
    }
}
