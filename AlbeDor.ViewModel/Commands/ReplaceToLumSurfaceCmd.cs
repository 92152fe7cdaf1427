/*
 * Turns selected scene entities into direct-view custom lamps whose meshes become luminous
 * surfaces. Execute skips lamps, clones each remaining entity and passes the clone to
 * GetCustomDirectViewLamp. That method rewires the clone's meshes and fills the shared
 * _allEntitiesAndMeshes. Inside one history container, Execute then removes the originals, adds
 * the rewired meshes and places the new lamps, selected, on the active layer.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using JetBrains.Annotations;
using AlbeDor.ViewModel.Base;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace AlbeDor.ViewModel.Commands;

using Rooms = AlbeDor.Model.Rooms.Rooms;

internal class ReplaceToLumSurfaceCmd : CustomCommand
{
  private readonly ISelection _selection;
  private readonly ILayerManager _layerManager;
  private readonly IProjectManager _projectManager;
  private readonly SceneManager _logicalTree;
  private readonly ISaveLoadMeshService _saveLoadMeshService;
  /// <summary>
  /// This object is reused across executions, and its geometry and objects are cleared at the start
  /// of each Execute. It collects the cloned meshes that Execute adds as resources.
  /// </summary>
  private readonly SaveLoadDto _allEntitiesAndMeshes;
  private readonly IRoomManager _roomManager;

  public ReplaceToLumSurfaceCmd(ISelection selection, 
                                ILayerManager layerManager, 
                                IProjectManager projectManager, 
                                SceneManager logicalTree, 
                                ISaveLoadMeshService saveLoadMeshService,
                                IRoomManager roomManager)
  {
    _selection = selection;
    _layerManager = layerManager;
    _projectManager = projectManager;
    _logicalTree = logicalTree;
    _saveLoadMeshService = saveLoadMeshService;
    _roomManager = roomManager;
    _allEntitiesAndMeshes = new SaveLoadDto();

    Predicate = (_) => CanExecute();
  }

  private bool CanExecute()
  {
    return _roomManager.CurrentRoomType == Rooms.Scene &&
           _selection.TransformationObjects.Any() && 
           !_selection.Lamps.Any(); // Temporarily disable tablet window from lamp selection
  }

  public override void Execute(object parameter)
  {
    IEnumerable<LCSceneEntity> sceneEntities = _selection.TransformationObjects.OfType<LCSceneEntity>();

    var objectsToRemove = new List<LCSceneObject>();
    var customLamps = new List<LCCustomDirectViewLamp>();

    _allEntitiesAndMeshes.Geometry.Clear();
    _allEntitiesAndMeshes.SaveLoadObjects.Clear();

    // Lamps and selected objects that are not scene entities are left untouched and stay in the
    // scene.
    foreach (var sceneEntity in sceneEntities.Where(x => x is not LCLamp))
    {
      var transforms = sceneEntity.GetGlobalTransforms();
      // The clone, not the original, becomes the lamp, so the original can be removed whole while
      // its global transforms are reused.
      var clone = (LCSceneEntity)sceneEntity.Clone(null);
      var customLamp = GetCustomDirectViewLamp(clone, transforms);
      customLamps.Add(customLamp);

      objectsToRemove.Add(sceneEntity);
    }

    // Nothing is recorded in history when no entity qualified.
    if (customLamps.Count == 0)
      return;

    HistoryCommandBuilder.Current.OpenContainer();
    // The finally block closes the container even when a step throws.
    try
    {
      HistoryCommandBuilder.Current.RemoveSceneObjects(objectsToRemove, true);

      _logicalTree.AddResources(_allEntitiesAndMeshes.Geometry, _allEntitiesAndMeshes.Materials);
      // All new lamps go on the active layer, whatever layers the originals were on.
      HistoryCommandBuilder.Current.AddLayeredObjects(_layerManager.ActiveLayer, customLamps);
      HistoryCommandBuilder.Current.SelectObjects(customLamps, false);
    }
    finally
    {
      HistoryCommandBuilder.Current.CloseContainer();
    }
  }

  private LCCustomDirectViewLamp GetCustomDirectViewLamp(LCSceneEntity objectToReplace, Transforms transforms)
  {
    var newChildren = objectToReplace.GetAllLCObjects<LCSceneEntity>();

    var pDirection = Vector3.UnitY;
    var shift = Vector3.Zero;
    foreach (var child in newChildren)
    {
      foreach (var resData in child.ResourceDataList)
      {
        child.IsLuminarySurface = true;
        resData.InstanceId = 0;
        // The cached mesh is cloned and the resource data is repointed to the clone's id, so the
        // original cached mesh keeps its description and name.
        LCMesh mesh = _logicalTree.ResourceCache.GetMesh(resData.MeshId).Clone();
        var bounds = mesh.GetBounds();

        // The direction is the normalized average of the LOD 0 normals in mesh space; with several
        // meshes, the last one processed sets both direction and shift.
        pDirection = Vector3.Normalize(LCMath.Average(mesh.GetLod(0).Normals));
        // The shift is the mesh bounds centre offset by the child's pivot position; centre (0,1,0)
        // with pivot (2,0,0) gives (2,1,0).
        shift = bounds.GetCenter() + child.PivotPoint.Position;

        var description = new LCMeshDescription(CommonEntities.Enums.RenderType.LumSurface, CommonEntities.Enums.LumSurfaceSubType.Frame);
        mesh.SetDescription(description);
        // The mesh is renamed to lc_lightmesh, the same name ReplaceToCustomLampCmd uses to find
        // luminous meshes.
        mesh.SetName("lc_lightmesh");
        resData.MeshId = mesh.Id;

        _allEntitiesAndMeshes.SaveLoadObjects.Add(child);
        _allEntitiesAndMeshes.Geometry.Add(mesh);
      }
    }

    var customLamp = new LCCustomDirectViewLamp(objectToReplace)
    {
      PivotPoint =
      {
        Position = transforms.Position,
        Orientation = transforms.Orientation
      },
      OriginalScale = transforms.Scale,
      UserScale = Vector3.One,
      LightSourceShift = shift
    };
    customLamp.Luminary.Geometry.PrimaryDirection = pDirection;

    _logicalTree.RegisterObject(customLamp);

    return customLamp;
  }
}
