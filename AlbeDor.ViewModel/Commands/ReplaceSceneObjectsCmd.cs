/*
 * Replaces every selected scene object with a copy of an entity the user picks in a replace
 * dialog. Execute only opens the dialog, and ReplaceObjects runs as its callback. ReplaceObjects
 * groups the objects to replace by layer and asks GetNewObjects for one registered clone per
 * object. Inside one history container it then adds the clones, removes the originals and selects
 * the clones, so each clone lands on the layer of the object it replaces.
 */
using DevExpress.Utils.Extensions;
using AlbeDor.CommonEntities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands;

using Rooms = AlbeDor.Model.Rooms.Rooms;

internal class ReplaceSceneObjectsCmd : CustomCommand
{
  private readonly ISelection _selection;
  private readonly IInteractionService _interactionService;
  private readonly SceneManager _logicalTree;
  private readonly ILayerManager _layerManager;
  private readonly IRoomManager _roomManager;

  public ReplaceSceneObjectsCmd(ISelection selection, 
                                IInteractionService interactionService, 
                                SceneManager logicalTree, 
                                ILayerManager layerManager, 
                                IRoomManager roomManager)
  {
    _selection = selection;
    _interactionService = interactionService;
    _logicalTree = logicalTree;
    _layerManager = layerManager;
    _roomManager = roomManager;

    // Enabled only in the scene room with at least one transformation object selected.
    Predicate = (_) => roomManager.CurrentRoomType == Rooms.Scene && _selection.TransformationObjects.Any();
  }

  public override void Execute(object parameter)
  {
    _interactionService.ShowReplaceToDialog(ReplaceObjects);
  }

  private void ReplaceObjects(SaveLoadDto obj)
  {
    // The picked entity's meshes and materials are added before cloning, so the clones' resources
    // exist in the scene manager. This happens even when the dialog result holds no scene entity.
    _logicalTree.AddResources(obj.Geometry, obj.Materials);

    var newObject = obj.SaveLoadObjects.OfType<LCSceneEntity>().FirstOrDefault();
    if (newObject == null)
      return;
    var layerObjectsToReplace = new Dictionary<Layer, List<LCSceneObject>>();
    foreach (LCSceneObject objectToReplace in _selection.TransformationObjects)
    {
      var layer = _layerManager.GetObjectLayer(objectToReplace);
      if (!layerObjectsToReplace.ContainsKey(layer))
        layerObjectsToReplace.Add(layer, new List<LCSceneObject>());
      
      // A cluster is replaced instance by instance: two selected clusters of three instances each
      // yield six replacements, not two.
      if (objectToReplace is LCBaseCluster cluster)
        layerObjectsToReplace[layer].AddRange(cluster.GetInstances());
      else
        layerObjectsToReplace[layer].Add(objectToReplace);
    }
    var newObjects = new List<LCSceneObject>();
    HistoryCommandBuilder.Current.OpenContainer();
    HistoryCommandBuilder.Current.ClearSelection();
    foreach (var kvp in layerObjectsToReplace)
    {
      var layerNewObjects = GetNewObjects(kvp.Value, newObject);
      HistoryCommandBuilder.Current.AddLayeredObjects(kvp.Key, layerNewObjects);
      newObjects.AddRange(layerNewObjects);
    }
    // The originals are removed only after every layer has its clones, flattened from all the
    // layer lists into a single call.
    HistoryCommandBuilder.Current.RemoveSceneObjects(layerObjectsToReplace.SelectMany((KeyValuePair<Layer, List<LCSceneObject>> pair) => pair.Value).ToList(), true);
    HistoryCommandBuilder.Current.SelectObjects(newObjects, false);
    HistoryCommandBuilder.Current.CloseContainer();
  }

  private LCSceneObject[] GetNewObjects(List<LCSceneObject> objectsToReplace, LCSceneObject newObject)
  {
    List<LCSceneObject> list = new List<LCSceneObject>();
    foreach (LCSceneObject item in objectsToReplace)
    {
      // Only global position and orientation are copied from the replaced object; the clone keeps
      // its own scale.
      LCSceneObject clone = newObject.Clone(null);
      Transforms globalTransforms = item.GetGlobalTransforms();
      clone.PivotPoint.Position = globalTransforms.Position;
      clone.PivotPoint.Orientation = globalTransforms.Orientation;
      // Each clone is registered with the scene manager before it is returned to be added to the
      // layer.
      _logicalTree.RegisterObject(clone);
      list.Add(clone);
    }

    return list.ToArray();
  }
}
