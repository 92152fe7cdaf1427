/*
 * Previews one repository luminaire in its own small 3D scene for the add-entity dialog.
 * SetSelectedObject starts Load on a worker thread, and its continuation passes the loaded
 * SaveLoadDto to SetLamp. SetLamp clears the previous lamp and walls from the LuminaryWindow
 * logical tree. It then rebuilds the walls, places the lamp, and refreshes the image path, the IES
 * visualiser and the property grid. A left click in the 3D view toggles the lamp between being
 * held by Model3DVM and being put back at its computed position. The camera is fixed in
 * Model3DEngineInitialized, which Model3DVM raises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Model;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Repository;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Utils;
using AlbeDor.UI.ResourcesEmbedded;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow;

public class LuminaryViewModel : BusyViewModel
{
    /// <summary>
    /// The camera sits on the z axis at this value and looks at the origin; CalculatePosition adds
    /// the box diagonal to it, so the lamp lands one diagonal length along z from the camera.
    /// </summary>
    private const float CameraZCoordinate = -1f;
    
    private readonly Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Imported wall model, cached after the first LoadWalls call so the embedded file is parsed
    /// only once; a new scene entity is still made from it for every lamp.
    /// </summary>
    private LCModelData _modelData;
    private LCSceneEntity _wallsSceneEntity;
    /// <summary>
    /// Source for the most recent Load; replacing it cancels the load before it.
    /// </summary>
    private CancellationTokenSource _tokenSource;

    private string _luminaryImagePath = string.Empty;

    private readonly IRepositoryItemLoader _repositoryItemLoader;
    private readonly IImportSceneObject _sceneObjectImporter;
    private readonly ITreeVMFactory _treeVmFactory;
    private readonly SceneManager _logicalTree;
    private readonly ApplicationSettings _applicationSettings;
    private readonly IInteractionService _interactionService;

    private SaveLoadDto _selectedObject;
    /// <summary>
    /// Set only through SetLamp, and a change is announced only when the reference differs.
    /// </summary>
    public SaveLoadDto SelectedObject
    {
        get => _selectedObject;
        private set
        {
            if (_selectedObject != value)
            {
                _selectedObject = value;
                NotifyPropertyChanged();
            }
        }
    }

    private PropertyGridViewModel propertyGridVM;
    public PropertyGridViewModel PropertyGridVM
    {
        get { return propertyGridVM; }
        set
        {
            if(propertyGridVM != value)
            {
                propertyGridVM = value;
                NotifyPropertyChanged(nameof(PropertyGridVM));
            }
        }
    }

    public string LuminaryImagePath
    {
        get => _luminaryImagePath;
        set {
            if (value != _luminaryImagePath) {
                _luminaryImagePath = value;
                NotifyPropertyChanged(nameof(LuminaryImagePath));
            }}
    }

    private LumVisualiserViewModel iesVisualiserVM;
    public LumVisualiserViewModel IESVisualiserVM
    {
        get { return iesVisualiserVM; }
        set
        {
            if(iesVisualiserVM != value)
            {
                iesVisualiserVM = value;
                NotifyPropertyChanged(nameof(IESVisualiserVM));
            }
        }
    }

    private LuminaryGraphicViewModel _model3Dvm;
    public LuminaryGraphicViewModel Model3DVM
    {
        get { return _model3Dvm; }
        set
        {
            if (_model3Dvm != value)
            {
                _model3Dvm = value;
                NotifyPropertyChanged(nameof(Model3DVM));
            }
        }
    }

    /// <summary>
    /// Uses the LuminaryWindow logical tree, so previewed objects are kept apart from the Default
    /// scene.
    /// </summary>
    public LuminaryViewModel(
        ILogicalTreeService logicalTreeService,
        ITreeVMFactory treeVmFactory,
        ISettingsService settingsService, 
        IProjectManager projectManager,
        IImportSceneObject sceneObjectImporter,
        IInteractionService interactionService,
        IRepositoryItemLoader repositoryItemLoader)
    {
        _treeVmFactory = treeVmFactory ?? throw new ArgumentNullException(nameof(treeVmFactory));
        _sceneObjectImporter = sceneObjectImporter ?? throw new ArgumentNullException(nameof(sceneObjectImporter));
        _logicalTree = logicalTreeService.GetLogicalTree(LogicalTreeType.LuminaryWindow);
        _applicationSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);
        _interactionService = interactionService;
        _repositoryItemLoader = repositoryItemLoader;

        PropertyGridVM = new();
        Model3DVM = new(_logicalTree, projectManager);

        Model3DVM.EngineInitialized += Model3DEngineInitialized;
        Model3DVM.LeftMouseClick += Model3DVMOnLeftMouseClick;
    }

    public void Activate()
    {
        Model3DVM.Initialize();
        Model3DVM.Activate();
    }

    public void Deactivate()
    {
        Model3DVM.Deactivate(false);
    }

    private void Model3DEngineInitialized(object sender, EventArgs e)
    {
        // Turning camera input off keeps the fixed view from (0,0,-1) onto the origin, and
        // CalculatePosition relies on that view to frame the lamp.
        _logicalTree.Engine.ActiveViewPort.SetCameraReceiveInput(false);
        _logicalTree.Engine.ActiveViewPort.SetCameraLookFrom(new Vector3(0, 0, CameraZCoordinate));
        _logicalTree.Engine.ActiveViewPort.SetCameraLookTo(Vector3.Zero);
    }

    private void Model3DVMOnLeftMouseClick(object sender, EventArgs e)
    {
        // Recalculate and transform to logical tree
        DoAttach();
    }

    /// <summary>
    /// Works as a toggle. With no lamp held, it hands the first LCLamp of the selection to
    /// Model3DVM, which is null when nothing is selected or the selection has no lamp. With a lamp
    /// held, it takes the lamp back, resets its pivot to the computed position with identity
    /// orientation, and commits that through TransformPivots. Unlike SetLamp, it adds no 0.5 z
    /// offset.
    /// </summary>
    private void DoAttach()
    {
        if (Model3DVM.Lamp == null)
        {
            if (SelectedObject != null)
            {
                LCLamp lamp = SelectedObject.SaveLoadObjects.OfType<LCLamp>().FirstOrDefault();

                Model3DVM.Lamp = lamp;
            }
        }
        else
        {
            LCLamp lamp = Model3DVM.Lamp;

            Model3DVM.Lamp = null;

            Pivot p = lamp.PivotPoint;
            p.Position = CalculatePosition(lamp.GetBoundingBox());
            lamp.PivotPoint.Orientation = Quaternion.Identity;

            // TransformPivots takes a map from object to transforms; here only the lamp is moved.
            Dictionary<LCSceneObject, Transforms> transformsByObject = new()
            {
                {lamp, lamp.GetTransforms()},
            };

            _logicalTree.TransformPivots(transformsByObject);
        }
    }

    private bool CanDoAttach(object obj)
    {
        return SelectedObject != null;
    }
    private void UpdatePropertyGrid(IVisualAppearence visualAppearance)
    {
        PropertyGridVM.SetSelection(visualAppearance, VisualAppearenceTypes.Adding);
    }

    private bool IsPreviewEnabled()
    {
        return _applicationSettings.Preview3DObjectsEnabled;
    }

    public void SetSelectedObject(RepositoryItemVM item)
    {
        Load(item);
    }

    /// <summary>
    /// Order matters: the old lamps are removed and their surface instance ids reset before
    /// RemoveAllObjects also drops the walls, so each selection starts from an empty tree. A null
    /// dto clears the held lamp, the visualiser and the property grid, and StartEngine runs on
    /// every path.
    /// </summary>
    private void SetLamp(SaveLoadDto saveLoadDto)
    {
        if (SelectedObject != null)
        {
            List<LCLamp> lamps = SelectedObject.SaveLoadObjects.OfType<LCLamp>().ToList();
            _logicalTree.RemoveObjects(lamps.ToArray());
            lamps.ForEach(x => x.ResetLuminarySurfaceInstanceIds());
            _logicalTree.RemoveAllObjects();
        }

        SelectedObject = saveLoadDto;
        if (SelectedObject != null)
        {
            LCLamp lamp = SelectedObject.SaveLoadObjects.OfType<LCLamp>().FirstOrDefault();
            if (lamp != null)
            {
                // The walls are added again for every lamp because the clearing above removed
                // them.
                LoadWalls();

                _logicalTree.RegisterObject(lamp);

                Pivot p = lamp.PivotPoint;
                // Subtracting (0,0,-0.5) adds 0.5 to z: for a box from (0,0,0) to (2,2,1),
                // CalculatePosition gives (0,-1,2), so the lamp sits at (0,-1,2.5).
                p.Position = CalculatePosition(lamp.GetBoundingBox()) - new Vector3(0,0,-0.5f);

                // The lamp is always registered, but its geometry and materials reach the tree
                // only when the Preview3DObjectsEnabled setting is on.
                if (IsPreviewEnabled())
                {
                    _logicalTree.AddResources(
                        SelectedObject.Geometry,
                        SelectedObject.Materials);
                    
                    _logicalTree.AddObjects(lamp);
                }

                // Every logical pixel in the lamp's address map starts white, with all four
                // components at 1.
                _logicalTree.UpdateLampColorId(
                    [lamp],
                    GetDefaultColors(lamp.LampDescriptor.AddressMapInfo.LogicalPixelsCount));
                
                lamp.ResetLuminarySurfaceInstanceIds();

                // The path is empty when there is no data folder, no images or a null first image;
                // otherwise it is the first image under the data folder.
                if (string.IsNullOrEmpty(lamp.LampDataFolderPath) || !lamp.LampImages.Any() || lamp.LampImages[0] == null)
                {
                    LuminaryImagePath = string.Empty;
                }
                else
                {
                    LuminaryImagePath = System.IO.Path.Combine(lamp.LampDataFolderPath, lamp.LampImages[0]);
                }

                IESVisualiserVM = new LumVisualiserViewModel(lamp.Luminary);

                UpdatePropertyGrid(_treeVmFactory.GetViewModel(lamp));
            }
        }
        else
        {
            Model3DVM.Lamp = null;
            IESVisualiserVM = null;
            UpdatePropertyGrid(null);
        }

        _logicalTree.StartEngine();

    }

    /// <summary>
    /// Loads on a worker thread. A newer call cancels the previous token and a cancelled load is
    /// dropped; a mismatched load leaves loadedModel null, which SetLamp treats as "clear the preview".
    /// </summary>
    private void Load(RepositoryItemVM selected)
    {
        IsBusy = true;
            
        // The old source is cancelled but not disposed; the task keeps the token it started with,
        // so it sees its own cancellation.
        _tokenSource?.Cancel();
        _tokenSource = new CancellationTokenSource();
        CancellationToken token = _tokenSource.Token;

        SaveLoadDto loadedModel = null;

        Task.Run(() =>
        {
            try
            {
                // A null selection returns with loadedModel still null, so the continuation clears
                // the preview.
                if(token.IsCancellationRequested || selected == null)
                {
                    return;
                }

                string resourcesFolderPath = selected.Model.ResourcesFolderPath;
                loadedModel = _repositoryItemLoader.GetSceneObject(selected.Model, resourcesFolderPath);

                // Searches for an LCSceneEntity, while SetLamp searches for an LCLamp; when none
                // is found, the model is still handed to SetLamp as loaded.
                var lamp = loadedModel.SaveLoadObjects.OfType<LCSceneEntity>().FirstOrDefault();

                if (lamp == null)
                {
                    return;
                }

                lamp.Name = selected.Name;

                if (token.IsCancellationRequested)
                {
                    return;
                }

                // RepositoryItemId must parse as a GUID; a null or malformed id throws and lands
                // in the catch below.
                if (new Guid(lamp.RepositoryItemId) != selected?.Id)
                {
                    loadedModel = null;
                }
            }
            catch (Exception exception)
            {
                // The error is logged and shown from the worker thread; the continuation then
                // receives null and clears the preview.
                _logger.Error(exception);
                _interactionService.ShowErrorBox(Resources.UnableLoadFile, Resources.Error);
                loadedModel = null;
            }
        }, token)
            .ContinueWith(_ =>
            {
                // The continuation runs even when the task was cancelled or faulted. A superseded
                // load returns here without touching the preview or IsBusy, so only the newest
                // load clears IsBusy.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                SetLamp(loadedModel);
                IsBusy = false;
            });
    }

    /// <summary>
    /// Puts x at 0, lowers y by half the box height, and moves z one box diagonal past the camera
    /// coordinate. For example, a box from (0,0,0) to (2,2,1) has diagonal 3 and half height 1,
    /// giving (0,-1,2). Only the box extents matter, not where the box is.
    /// </summary>
    private Vector3 CalculatePosition(in BoundingBox boundingBox)
    {
        float diagonal = (boundingBox.Maximum - boundingBox.Minimum).Length();

        var calCenterX = 0f;
        var calCenterY = (boundingBox.Maximum.Y - boundingBox.Minimum.Y) / 2;

        return new Vector3(calCenterX, -calCenterY, CameraZCoordinate + diagonal);
    }

    /// <summary>
    /// A count of 0 gives an empty array, and a negative count makes the array allocation throw
    /// OverflowException.
    /// </summary>
    private static Vector4[] GetDefaultColors(int pixelCount)
    {
        Vector4[] pixelColors = new Vector4[pixelCount];
            
        for (int i = 0; i < pixelColors.Length; i++)
        {
            pixelColors[i] = Vector4.One;
        }

        return pixelColors;
    }

    /// <summary>
    /// The embedded stream is opened on every call even when _modelData is already cached. Each
    /// call makes a fresh wall entity, adds the model's resources, and registers and adds the
    /// entity to the tree.
    /// </summary>
    private void LoadWalls()
    {
        using (Stream myStream = ResourceHelper.GetResource("CornellBox.fbx"))
        {
            _modelData ??= _sceneObjectImporter
                .ImportStream(myStream, ".fbx");

            _wallsSceneEntity = LCSceneEntityHelper.GetInstance(_modelData);

            _logicalTree.AddResources(_modelData);
            _logicalTree.RegisterObject(_wallsSceneEntity);
            _logicalTree.AddObjects(_wallsSceneEntity);
        }
    }
}
