/*
 * Drives a dialog that previews a repository scene object. It takes objects chosen in an attached
 * repository view model, shows the first scene entity of each in a 3D preview, and fills a
 * property grid with its view model. The repository's SelectionChanged event passes the loaded
 * SaveLoadDto to SetSubject. SetSubject clears the scene, adds a cloned and rescaled copy with a
 * fitted camera, updates the grid and raises SelectedObjectChanged. The object-window scene
 * manager, the preview view model and the grid's object view model are state shared by these
 * steps, and Dispose tears them down in a fixed order.
 */
using System;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.UI.Strings;
using AlbeDor.Global;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.PropertyGridItems;
using AlbeDor.ViewModel.Services;
using System.Threading;
using System.Windows;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class ObjectsVM : BusyViewModel, IObjectsWindowViewModel, ISelectObject
    {
        /// <summary>
        /// Scene manager obtained for the object window; SetSubject fills it and Dispose disposes
        /// its engine.
        /// </summary>
        private readonly SceneManager _logicalTree;
        private readonly ApplicationSettings _applicationSettings;
        private readonly ITreeVMFactory _treeVmFactory;
        /// <summary>
        /// View model that the property grid produced for the current entity; it is kept so it can
        /// be disposed before the next selection and in Dispose.
        /// </summary>
        private SceneEntityVM<LCSceneEntity> _subjVM;
        private SaveLoadDto _selectedSubject;

        public ObjectsVM(ILogicalTreeService logicalTreeService,
            ITreeVMFactory treeVmFactory, 
            ISettingsService settingsService)
        {
            _treeVmFactory = treeVmFactory ?? throw new ArgumentNullException(nameof(treeVmFactory));
            // The cast expects the service to return ApplicationSettings for this type; its
            // Preview3DObjectsEnabled flag decides whether SetSubject draws anything.
            _applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);
            _logicalTree = logicalTreeService.GetLogicalTree(LogicalTreeType.ObjectWindow);

            ObjectViewModel = new PrimitiveGraphicViewModel(_logicalTree);
            PropertyGridVM = new PropertyGridViewModel();
        }

        public PrimitiveGraphicViewModel ObjectViewModel { get; set; }
        public PropertyGridViewModel PropertyGridVM { get; set; }

        private CancellationTokenSource _cancelationToken;
        private IRepositoryViewModel _repositoryVM;

        public IRepositoryViewModel RepositoryVM
        {
            get { return _repositoryVM; }

            set
            {
                // A new repository is subscribed to and then configured. Filter must be set before
                // ReloadSourceItems, which loads items by that filter, and FullFilterByCategories
                // reads the items that reload has just produced.
                if (_repositoryVM != value)
                {
                    _repositoryVM = value;
                    if (_repositoryVM != null)
                    {
                        _repositoryVM.SelectionChanged += RepositoryVMSelectionChanged;
                        _repositoryVM.BusyChanged += RepositoryVMBusyChanged;
                        //Устанавливаем необходимые параметры
                        _repositoryVM.ColumnNames = nameof(RepositoryItemVM.Category);
                        _repositoryVM.Filter = ItemType.SceneEntity;
                        _repositoryVM.ReloadSourceItems();
                        _repositoryVM.FullFilterByCategories();
                    }
                    NotifyPropertyChanged(nameof(RepositoryVM));
                }
            }
        }

        public event EventHandler SelectedObjectChanged;

        private bool _isButtonEnable;

        public bool IsButtonEnable
        {
            get => _isButtonEnable;
            set
            {
                _isButtonEnable = value;
                NotifyPropertyChanged(nameof(IsButtonEnable));
            }
        }

        public SaveLoadDto SelectedEntity
        {
            get => _selectedEntity;
            set
            {
                if (_selectedEntity != value)
                {
                    _selectedEntity = value;
                    NotifyPropertyChanged(nameof(SelectedEntity));
                }
            }
        }

        /// <summary>
        /// ViewLoaded and Activate both initialize and activate the preview; each repository
        /// selection also calls Activate.
        /// </summary>
        public void ViewLoaded()
        {
            OnActivating();
        }

        public void Activate()
        {
            OnActivating();
        }

        public void Deactivate()
        {
            ObjectViewModel.Deactivate(false);
        }

        private void UnselectItem()
        {
            RepositoryVM.SelectedItem = null;
            SelectedEntity = null;
        }

        private SaveLoadDto _selectedEntity;

        /// <summary>
        /// Order matters here. Events are detached first and the grid's object view model is
        /// disposed. SetSubject(null) then clears the scene and grid while ObjectViewModel and
        /// PropertyGridVM still exist. Only afterwards are those released and the engine disposed.
        /// </summary>
        public void Dispose()
        {
            if (RepositoryVM != null)
            {
                RepositoryVM.SelectionChanged -= RepositoryVMSelectionChanged;
                RepositoryVM.BusyChanged -= RepositoryVMBusyChanged;
                RepositoryVM = null;
            }

            if (_subjVM != null)
            {
                _subjVM.Dispose();
                _subjVM = null;
            }

            // Passing false for notify skips the ObjectViewModel change notification during
            // teardown.
            SetSubject(null, VisualAppearenceTypes.Adding, false);
            ObjectViewModel = null;
            PropertyGridVM = null;
            _logicalTree.Engine.Dispose();
        }

        /// <summary>
        /// Mirrors the repository's busy flag onto this view model and onto the preview's loading
        /// indicator.
        /// </summary>
        private void RepositoryVMBusyChanged(object sender, EventArgs e)
        {
            IsBusy = _repositoryVM.IsBusy;
            ObjectViewModel.IsLoading = _repositoryVM.IsBusy;
        }

        private void OnActivating()
        {
            ObjectViewModel.Initialize();
            ObjectViewModel.Activate();
        }
        
        /// <summary>
        /// Replaces the previewed subject. A null value empties the scene and the grid, but still
        /// starts the engine and raises SelectedObjectChanged.
        /// </summary>
        private void SetSubject(SaveLoadDto value,
            VisualAppearenceTypes appearanceName = VisualAppearenceTypes.Adding, bool notify = true)
        {
            if (!ObjectViewModel.IsEngineInitialized)
            {
                ObjectViewModel.Initialize();

                // If the engine still fails to initialize, the method returns before touching the
                // scene, the selection or the grid.
                if (!ObjectViewModel.IsEngineInitialized)
                    return;
                
                ObjectViewModel.Activate();
            }

            // Each selection starts from an empty scene, so the preview shows only the object
            // added below.
            _logicalTree.RemoveAllObjects();

            _selectedSubject = value;
            SelectedEntity = _selectedSubject;

            LCSceneEntity lcSceneEntity = null;

            if (_selectedSubject != null)
            {
                // Use only the first scene entity
                lcSceneEntity = _selectedSubject.SaveLoadObjects.OfType<LCSceneEntity>().ToArray().FirstOrDefault();


                // Without a scene entity, or with 3D preview disabled in settings, nothing is
                // added to the scene, but the grid is still filled.
                if (lcSceneEntity != null && _applicationSettings.Preview3DObjectsEnabled)
                {
                    _logicalTree.AddResources(_selectedSubject.Geometry, _selectedSubject.Materials);

                    // A clone is registered, scaled and added, so the scale is applied to the copy
                    // and not to the entity held in the DTO.
                    var obj = (LCSceneEntity)lcSceneEntity.Clone(null, true);
                    _logicalTree.RegisterObject(obj);


                    obj.UserScale = GetObjectScaleForEngine(obj.GetBoundingBox().GetSize()); // 10
                    _logicalTree.AddObjects(obj);

                    var camera = new Camera
                    {
                        CameraViewType = CameraViewType.Free,
                        FillMode = FillMode.Solid,
                        From = new Vector3(10, 10, 10), //only for correct setup Near and Far Clip Plane
                        To = Vector3.Zero,
                        Type = CameraTypes.Camera3DCrystalBall
                    };
                    _logicalTree.UpdateCamera(camera);
                    _logicalTree.CameraToObject(obj, PositioningTypes.Positioning, true);
                }
            }

            // Runs even for a null subject, which clears the grid.
            PropertyGridSetData(lcSceneEntity, appearanceName, _selectedSubject?.DrawingDataInfo);

            if (notify)
                NotifyPropertyChanged(nameof(ObjectViewModel));

            _logicalTree.StartEngine();

            OnSelectedObjectChanged();
        }

        /// <summary>
        /// Returns a uniform scale that maps the largest of the three box dimensions to 10 units.
        /// For a size of (2, 4, 5) the largest is 5, so every axis is scaled by 2.
        /// </summary>
        private static Vector3 GetObjectScaleForEngine(Vector3 objectSize)
        {
            var width = objectSize.X;
            var depth = objectSize.Y;
            var height = Math.Max(objectSize.Z, Math.Max(width, depth));
            return new Vector3(10.0f / height);
        }

        /// <summary>
        /// Disposes the previous grid view model first and builds a new one from the factory. It
        /// copies mesh, face and texture counts when drawing info exists, and keeps the grid's
        /// object view model only when an entity was given.
        /// </summary>
        private void PropertyGridSetData(LCSceneEntity obj, VisualAppearenceTypes appearanceType, DrawingDataInfo drawingDataInfo)
        {
            if (_subjVM != null)
            {
                _subjVM.Dispose();
                _subjVM = null;
            }
            var visualAppearence = _treeVmFactory.GetViewModel(obj);


            if (drawingDataInfo != null && visualAppearence is SceneEntityVM<LCSceneEntity> objectVm)
            {
                objectVm.MeshesCount = drawingDataInfo.MeshesCount;
                objectVm.FacesCount = drawingDataInfo.FacesCount;
                objectVm.TexturesCount = drawingDataInfo.TexturesCount;
            }

            PropertyGridVM.SetSelection(visualAppearence, appearanceType);
            _subjVM = obj == null ? null : PropertyGridVM.GetObjectVM() as SceneEntityVM<LCSceneEntity>;

        }

        /// <summary>
        /// The sender is the loaded SaveLoadDto, or null when the selection is cleared; the preview
        /// is reactivated before SetSubject shows it.
        /// </summary>
        private void RepositoryVMSelectionChanged(object obj, EventArgs e)
        {
            Activate();
            _cancelationToken?.Cancel();
            ModelSelected(obj as SaveLoadDto);
        }

        private void ModelSelected(SaveLoadDto saveLoadDto)
        {
            SetSubject(saveLoadDto);
        }

        private void OnSelectedObjectChanged()
        {
            SelectedObjectChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
