/*
 * Builds one undoable removal of scene objects. The constructor works out every side effect up
 * front and stores before/after snapshots, so Execute and Undo only replay them. When some of a
 * cluster's instances are removed, the cluster's index map shrinks, and fully emptied leading
 * slices are shifted out while pivots are moved to compensate. When all of them go, the cluster
 * itself joins the removal. Partly affected stored selections, layer membership, raster lamp
 * projections and lamp addressing data are captured alongside. Undo applies the old snapshots
 * through the same steps Execute uses for the new ones, then re-adds the objects.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Global;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.UI.Strings;
using System.Numerics;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;

/// <summary>Удаляет со сцены группу объектов и опционально очищает их из растровых проекций и адресации.</summary>
/// <remarks>
/// Объекты исключаются из сохранённых выделений и слоёв, затронутые кластеры перестраиваются.
/// Всё фиксируется в одном undo/redo шаге.
/// </remarks>
public class RemoveSceneObjects : IAppCommand
{
    private readonly SceneManager _sceneManager;
    private readonly ILayerManager _layerManager;
    private readonly RasterManager _rasterManager;
    private readonly IAddressingManager _addressingManager;
    private readonly LCSceneObject[] _objects;
    /// <summary>
    /// Pivot transforms keyed by the cluster and its children, filled only for clusters whose index
    /// origin moves; scale is always stored as one.
    /// </summary>
    private readonly Dictionary<LCSceneObject, Transforms> _oldPivotTransforms;
    private readonly Dictionary<LCSceneObject, Transforms> _newPivotTransforms;
    /// <summary>
    /// Per cluster, the full index-to-object map before removal; the new map holds only survivors,
    /// with keys shifted by the computed offset.
    /// </summary>
    private readonly Dictionary<LCBaseCluster, Dictionary<Dimension, LCSceneObject>> _oldClusterDimension;
    private readonly Dictionary<LCBaseCluster, Dictionary<Dimension, LCSceneObject>> _newClusterDimension;
    /// <summary>
    /// Only selections that lose some but not all of their members; the list holds the members
    /// being removed.
    /// </summary>
    private readonly Dictionary<StoredSelection, List<LCSceneObject>> _changeStoredSelections;
    private readonly Dictionary<Layer, LCSceneObject[]> _layerObjectsMap;
    /// <summary>
    /// Only rasters that lose at least one projection get an entry here and in the new map.
    /// </summary>
    private readonly Dictionary<Raster, IReadOnlyList<LampProjection>> _oldRasterProjections;
    private readonly Dictionary<Raster, IReadOnlyList<LampProjection>> _newRasterProjections;
    /// <summary>
    /// Stays empty unless cleaning was requested, so Execute and Undo skip the addressing manager.
    /// </summary>
    private readonly List<LCAddressLamp> _addressLamps;

    public RemoveSceneObjects(SceneManager sceneManager, ILayerManager layerManager,
        RasterManager rasterManager, IAddressingManager addressingManager,
        List<LCSceneObject> elementsToRemove, bool cleanRastersAndAddressation)
    {
        _layerManager = layerManager;
        _sceneManager = sceneManager;
        _rasterManager = rasterManager;
        _addressingManager = addressingManager;
        _oldPivotTransforms = new Dictionary<LCSceneObject, Transforms>();
        _newPivotTransforms = new Dictionary<LCSceneObject, Transforms>();
        _oldClusterDimension = new Dictionary<LCBaseCluster, Dictionary<Dimension, LCSceneObject>>();
        _newClusterDimension = new Dictionary<LCBaseCluster, Dictionary<Dimension, LCSceneObject>>();
        _changeStoredSelections = new Dictionary<StoredSelection, List<LCSceneObject>>();
        _oldRasterProjections = new Dictionary<Raster, IReadOnlyList<LampProjection>>();
        _newRasterProjections = new Dictionary<Raster, IReadOnlyList<LampProjection>>();
        // First() throws on an empty list, so at least one object must be passed.
        DisplayName = string.Format(Resources.Cmd_RemoveObject, elementsToRemove.First().Name);
        //---------------------------------------
        List<LCSceneObject> emptyClusters = new List<LCSceneObject>();
        // Grouping by parent counts how many instances of each cluster are removed; objects under
        // other parents need no map change.
        foreach (var group in elementsToRemove.GroupBy(a => a.Parent))
        {
            if (group.Key is LCBaseCluster cluster)
            {
                // If instances remain, the cluster is rebuilt; if the group covers every instance,
                // the whole cluster is removed instead.
                if (cluster.GetCountOfInstance > group.Count())
                {
                    ChangeCluster(cluster, group.ToArray());
                }
                else
                {
                    emptyClusters.Add(cluster);
                }
            }
        }
        // AddRange appends to the caller's list; Distinct then drops a cluster listed both by the
        // caller and here.
        elementsToRemove.AddRange(emptyClusters);
        elementsToRemove = elementsToRemove.Distinct().ToList();
        // Type inference makes this scan StoredSelection groups of LCSceneObject.
        ExсeptObjectsFromGroup(elementsToRemove, _changeStoredSelections);
        _layerObjectsMap = _layerManager.GetLayerObjectsMap(elementsToRemove);
        //---------------------------------------
        var lamps = elementsToRemove.OfType<LCLamp>().ToList();
        _addressLamps = new List<LCAddressLamp>();
        // Without this flag, rasters and addressing are left untouched by both Execute and Undo.
        if (cleanRastersAndAddressation)
        {
            CleanRasters(lamps);
            _addressLamps = lamps.Select(x => x.AddressData).Where(x => x != null).ToList();
        }
        _objects = elementsToRemove.ToArray();
    }
    //---------------------------------------
    public bool CommandChangesProject => true;
    //---------------------------------------
    public string DisplayName { get; set; }
    //---------------------------------------
    public void Execute()
    {
        // A session is opened only when none is active, so a caller's outer session is neither
        // restarted nor ended here.
        bool isOwnTransformSession = false;
        if (!_sceneManager.IsTransformState)
        {
            isOwnTransformSession = true;
            _sceneManager.StartTransformation();
        }
        try
        {
            // Pivots and cluster maps are updated before the objects leave the scene.
            _sceneManager.TransformPivots(_newPivotTransforms);
            _newClusterDimension.ForEach(pair => pair.Key.SetDimensionsMap(pair.Value)); //GroupClusters
            // The removed members go in the second argument here, and Undo passes them in the
            // first.
            _changeStoredSelections.ForEach(pair => pair.Key.Change(Array.Empty<LCSceneObject>(), pair.Value));
            _layerObjectsMap.ForEach(pair => _layerManager.RemoveSceneObjectsFromLayer(pair.Value, true));
            //---------------------------------------
            _newRasterProjections.ForEach(pair => pair.Key.ProjectionMapping = pair.Value);
            if (_addressLamps.Count > 0)
            {
                _addressingManager.RemoveObjects(_addressLamps.ToArray());
            }
            // The objects leave the scene last, after every reference to them is cleared.
            _sceneManager.RemoveObjects(_objects);
        }
        finally
        {
            // finally ends our own session even if a step throws.
            if (isOwnTransformSession)
                _sceneManager.EndTransformation();
        }
    }
    //---------------------------------------
    public void Undo()
    {
        bool isOwnTransformSession = false;
        if (!_sceneManager.IsTransformState)
        {
            _sceneManager.StartTransformation();
            isOwnTransformSession = true;
        }
        try
        {
            _sceneManager.TransformPivots(_oldPivotTransforms);
            _oldClusterDimension.ForEach(pair => pair.Key.SetDimensionsMap(pair.Value)); //GroupClusters
            // Undo mirrors Execute: old pivots, old maps, selections refilled, layers re-added by
            // key, old projections, addressing, then the objects.
            _changeStoredSelections.ForEach(pair => pair.Key.Change(pair.Value, Array.Empty<LCSceneObject>()));
            _layerObjectsMap.ForEach(pair => _layerManager.AddSceneObjectsToLayer(pair.Key, pair.Value));
            _oldRasterProjections.ForEach(pair => pair.Key.ProjectionMapping = pair.Value);
            if (_addressLamps.Count > 0)
            {
                _addressingManager.AddObjects(_addressLamps.ToArray());
            }
            _sceneManager.AddObjects(_objects);
        }
        finally
        {
            if (isOwnTransformSession)
                _sceneManager.EndTransformation();
        }
    }
    //---------------------------------------
    private void ChangeCluster(LCBaseCluster cluster, params LCSceneObject[] objects)
    {
        var dimension = cluster.Dimension;
        var map = cluster.ReadOnlyDimensionsMap;
        // Copied before any change, since the live read-only map is updated later by
        // SetDimensionsMap.
        var oldMap = map.ToDictionary(pair => pair.Key, pair => pair.Value);
        var listDimension = (List<int>)dimension;
        var offsetList = new List<int>(listDimension.Count);
        // For each axis, counts how many leading index slices (0, 1, …) are emptied entirely by
        // this removal.
        for (int i = 0; i < listDimension.Count; i++)
        {
            int offset = 0;
            for (int j = 0; j < listDimension[i]; j++)
            {
                var array = map.Where(a => ((List<int>)a.Key)[i] == j);
                var objList = objects.Where(a => ((List<int>)a.Dimension)[i] == j);
                // A slice is empty when every map entry at index j is also being removed. For
                // example, in a 3×2 cluster, removing both objects with x = 0 gives offset 1 on x.
                // On y it gives 0, because only 1 of the 3 entries at y = 0 goes.
                if (array.Count() != objList.Count())
                    break;
                offset++;
            }
            offsetList.Add(offset);
        }
        // The surviving entries keep their keys until a shift is needed.
        Dictionary<Dimension, LCSceneObject> newMap = map.Where(a => !objects.Contains(a.Value))
                                                .ToDictionary(h => h.Key, h => h.Value);
        if (offsetList.Any(a => a != 0))
        {
            // Turns the per-axis counts into a Dimension. In the 3×2 example, key [2,1] becomes
            // [1,1].
            var offset = default(Dimension) + (Dimension)offsetList;
            newMap = newMap.ToDictionary(h => h.Key - offset, h => h.Value);
            var transforms = GetMapTransforming(cluster, offset);
            foreach (var pair in transforms)
            {
                // Scale is forced to one in both the new and the old snapshot.
                _newPivotTransforms[pair.Key] = new Transforms(pair.Value.Position, pair.Value.Orientation, Vector3.One);
                _oldPivotTransforms[pair.Key] = new Transforms(pair.Key.PivotPoint.Position, pair.Key.PivotPoint.Orientation, Vector3.One);
            }
        }
        // Add throws if a cluster were processed twice; grouping by parent gives each cluster one
        // call.
        _newClusterDimension.Add(cluster, newMap);
        _oldClusterDimension.Add(cluster, oldMap);
    }
    private static Dictionary<LCSceneObject, Transforms> GetMapTransforming(LCBaseCluster cluster, Dimension offset)
    {
        // Step converts the index offset into a distance; the result is copied into a new
        // dictionary.
        var dictionary = GetOffsetTransforms(cluster, (Vector3)offset * cluster.Step);
        var oldNewMap = new Dictionary<LCSceneObject, Transforms>();
        foreach (var pair in dictionary)
            oldNewMap.Add(pair.Key, pair.Value);
        return oldNewMap;
    }

    /// <summary>
    /// The cluster pivot moves by the offset via GetOffsetTransform, while each mapped child's
    /// position is reduced by the same vector.
    /// </summary>
    private static Dictionary<LCSceneObject, Transforms> GetOffsetTransforms(LCBaseCluster cluster, Vector3 offset)
    {
        Dictionary<LCSceneObject, Transforms> transformsMap = new Dictionary<LCSceneObject, Transforms>();
        transformsMap[cluster] = cluster.PivotPoint.GetTransforms().GetOffsetTransform(offset);
        // Iterates the map as it is before the change, so children being removed also get entries.
        foreach (var pair in cluster.ReadOnlyDimensionsMap)
        {
            Transforms transforms = pair.Value.PivotPoint.GetTransforms();
            transforms.Position -= offset;
            transformsMap[pair.Value] = transforms;
        }
        return transformsMap;
    }
    //---------------------------------------
    private void ExсeptObjectsFromGroup<T, V>(IEnumerable<LCObject> elementsToRemove,
        Dictionary<V, List<T>> mapToFill) where T : LCSceneObject where V : LCGroup<T>
    {
        IEnumerable<T> objectsToRemove = elementsToRemove.OfType<T>();
        foreach (V primitive in _sceneManager.GetPrimitives<V>())
        {
            List<T> intersection = objectsToRemove.Intersect(primitive.Entities).ToList();
            // Selections wholly made of removed objects are skipped, and so are selections
            // untouched by the removal.
            if (intersection.Any() && intersection.Count() != primitive.Entities.Count)
            {
                mapToFill.Add(primitive, intersection);
            }
        }
    }

    private void CleanRasters(List<LCLamp> lamps)
    {
        var lampIds = lamps.Select(x => x.Id).ToList();
        // With no lamps, no raster is touched.
        if (lampIds.Any())
        {
            var rasters = _rasterManager.GetPrimitives<Raster>().ToList();
            foreach (var raster in rasters)
            {
                var mapping = raster.ProjectionMapping;
                // These are the lamp ids of projections that survive the removal.
                var newIds = mapping.Select(a => a.LampId).Except(lampIds).ToList();
                // A raster is recorded only when its projection list shrinks, keeping the original
                // list for Undo.
                if (newIds.Count() < mapping.Count())
                {
                    _newRasterProjections[raster] = mapping.Where(a => newIds.Contains(a.LampId)).ToList();
                    _oldRasterProjections[raster] = mapping;
                }
            }
        }
    }
}
