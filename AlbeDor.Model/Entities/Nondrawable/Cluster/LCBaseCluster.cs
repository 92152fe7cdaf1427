using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace AlbeDor.Model.Entities.Nondrawable.Cluster;


/// <summary>
/// Cluster object represents a collection of objects which are bound together for easier assembly, selection and utilization
/// Cluster has common properties and allows defining the number of instances in a regular structure (maximum 3D)
/// </summary>
public abstract partial class LCBaseCluster : LCSceneObject
{

    private Vector3 _step = Vector3.Zero;

    protected Dictionary<Dimension, LCSceneObject> DimensionsMap =new Dictionary<Dimension, LCSceneObject>();

    private Dimension _dimensions;

    private const float MinStepSize = 0.001f;

    [SaveLoad] protected string ChildrenDimensionsForSave;
    [SaveLoad] protected int[] ChildrenIdsForSave;


    /// <summary>
    /// Maximum number of instances in cluster
    /// </summary>
    public const int MaxCountOfInstance = 1000000;

    /// <summary>
    /// Occurs when step changed
    /// </summary>
    public event EventHandler StepChanged;

    /// <summary>
    /// Occurs when dimension changed (count of instances changed)
    /// </summary>
    public event EventHandler DimensionsChanged;

    /// <summary>
    /// All available instances in form of read only dictionary
    /// </summary>
    public IReadOnlyDictionary<Dimension, LCSceneObject> ReadOnlyDimensionsMap => DimensionsMap;

    public ISceneManager LogicalTree { protected get; set; }

    /// <summary>
    /// Define step size in 3D space for multiplying with dimension and calculating instance location
    /// </summary>
    [SaveLoad]
    public Vector3 Step
    {
        get => _step;
        set
        {
            // The comparison uses the value before clamping. Setting (0,0,0) again when
            // (0.001,0.001,0.001) is stored still counts as a change and raises StepChanged.
            if (_step == value)
            {
                return;
            }
            _step = value;
            // The clamp runs before the event, so handlers see only the clamped step.
            CheckStepOnMinSize();
            StepChanged?.Invoke(this,EventArgs.Empty);
        }
    }


    /// <summary>
    /// Define dimension of cluster. X,Y and Z component
    /// </summary>
    public Dimension Dimensions
    {
        get => _dimensions;
        internal set
        {
            // Setting equal dimensions raises no events.
            if (_dimensions.Equals(value))
            {
                return;
            }
            // The field is set before DimensionsChanged and OnNameChanged, so handlers see the new
            // value.
            _dimensions = value;
            DimensionsChanged?.Invoke(this, EventArgs.Empty);
            OnNameChanged();
        }
    }

    /// <summary>
    /// Number of instances in cluster
    /// </summary>
    public int GetCountOfInstance => DimensionsMap.Count;

    /// <summary>
    /// Set new dimension for cluster
    /// </summary>
    /// <param name="newValue"></param>
    public abstract void SetDimensions(Vector3 newValue);

    /// <summary>
    ///  Set step size and recalculate instances based on new step size 
    /// </summary>
    /// <param name="newSize"></param>
    /// <param name="centerInGlobal">cluster coordinate system center in global (needed for scaling)</param>
    public abstract void SetStep(Vector3 newSize, Vector3 centerInGlobal);


    /// <summary>
    /// Recalculate instances based on new output dimension
    /// Remove instances with old step and appear new instances with new step size
    /// </summary>
    /// <param name="newSize"></param>
    /// <param name="centerInGlobal">cluster coordinate system center in global (needed for scaling)</param>
    public abstract void RecalculateInstances(Vector3 newSize, Vector3 centerInGlobal);

    /// <summary>
    /// Replaces dimension map to new map from other cluster
    /// </summary>
    /// <param name="map">Dictionary of instances from similar cluster</param>
    public void SetDimensionsMap(Dictionary<Dimension, LCSceneObject> map)
    {
        // The map is copied, so later changes to the caller's dictionary do not reach this
        // cluster, though the instance objects themselves are shared.
        DimensionsMap = map.ToDictionary(a => a.Key, b => b.Value);
        foreach ((Dimension key, LCSceneObject value) in DimensionsMap)
        {
            // Each instance's own Dimension is overwritten with its key, so the object and the map
            // always agree on its cell.
            value.Dimension = key;
            value.GetAllChildren<LCLayeredObject>().ForEach(x => x.IsLockFeatureEnabled = false);
        }

        // Each axis count is the highest index used on that axis plus one, so keys (0,0,0) and
        // (2,1,0) give dimensions 3,2,1 even if some cells are empty. An empty map makes Max throw
        // InvalidOperationException.
        Dimensions = new Dimension(DimensionsMap.Max(a => a.Key.X) + 1,
            DimensionsMap.Max(a => a.Key.Y) + 1,
            DimensionsMap.Max(a => a.Key.Z) + 1);
    }

    /// <summary>
    /// Cannot be completely restored
    /// </summary>
    public void RemoveAllInstances()
    {
        // A new dictionary is made, so a map passed earlier to SetDimensionsMap, or one already
        // read through ReadOnlyDimensionsMap, is left unchanged.
        DimensionsMap = new Dictionary<Dimension, LCSceneObject>();
    }


    /// <summary>
    /// Return list of all instances, even if it is not visible
    /// </summary>
    public override List<LCSceneObject> GetChildren()
    {
        return DimensionsMap.Values.ToList();
    }

    /// <summary>
    /// Get all instances. If instance has children, cluster adds them to result list too
    /// </summary>
    public override List<T> GetAllChildren<T>()
    {
        List<T> allChildItems = new List<T>();

        foreach (LCSceneObject child in DimensionsMap.Values)
        {
            T childItem = child as T;
            if (childItem != null)
            {
                allChildItems.Add(childItem);
            }

            // Nested children are added even when the instance itself is not of type T.
            allChildItems.AddRange(child.GetAllChildren<T>());
        }

        return allChildItems;
    }
    
    /// <summary>
    /// Get list of instances of commonObject only
    /// </summary>
    public List<LCSceneObject> GetInstances()
    {
        return DimensionsMap.Values.ToList();
    }

    /// <summary>
    /// When the step size been changed ,for scaling instance need to get new transform for each instance.
    /// </summary>
    /// <param name="newStep"></param>
    /// <param name="oldStep"></param>
    /// <returns>Dictionary which contain every instance and its transforms</returns>
    public Dictionary<LCSceneObject, Transforms> GetInstanceTransform(Vector3 newStep, Vector3 oldStep)
    {
        Dictionary<LCSceneObject, Transforms> map = new Dictionary<LCSceneObject, Transforms>(); 
        foreach ((Dimension dimension, LCSceneObject value) in DimensionsMap) 
        { 
            // This removes the old grid offset, rounded to 5 decimals, to get the instance's base
            // position. The new unrounded offset is then added back.
            Vector3 originalInstancePosition = value.PositionWithPivot - new Vector3((float)Math.Round(oldStep.X * dimension.X, 5), (float)Math.Round(oldStep.Y * dimension.Y, 5),
                (float)Math.Round(oldStep.Z * dimension.Z, 5));
            // This is the net move: newStep*d - round(oldStep*d). For example, oldStep.X 2,
            // newStep.X 3 and d.X 2 give an X offset of 2. Cell (0,0,0) never moves.
            Vector3 offset = new Vector3(newStep.X * dimension.X, newStep.Y * dimension.Y, newStep.Z * dimension.Z) + originalInstancePosition - value.PositionWithPivot;

            // Scale is reset to One here, so any scale on the pivot is not carried over.
            Transforms transform = new Transforms(value.PivotPoint.Position + offset,value.PivotPoint.Orientation, Vector3.One);
            map.Add(value, transform);

        } 

        return map;
    }

    #region Instance Location

    
    /// <summary>
    /// Gets map of instances positions (Collection -> Array2D) based on current step and instance dimension 
    /// </summary>
    public virtual Dictionary<LCSceneObject,Vector3> GetRegularInstancePosition()
    {
        // Position is the step times the cell index per axis. Step (2,3,1) in cell (1,2,0) gives
        // (2,6,0).
        return DimensionsMap.ToDictionary(a => a.Value, o => Step * o.Key);
    }

    /// <summary>
    /// Get instance orientation based on count of instance and array size
    /// </summary>
    public virtual Dictionary<LCSceneObject, Quaternion> GetRegularInstanceOrientation()
    {
        Dictionary<LCSceneObject, Quaternion> result = new Dictionary<LCSceneObject, Quaternion>();

        GetInstances().ForEach(a => result.Add(a, Quaternion.Identity));
        return result;
    }

    /// <summary>
    /// Get offset for each instance
    /// </summary>
    /// <returns>Location of instance in local</returns>
    public Dictionary<LCSceneObject, Vector3> GetRegularInstancePosition(params Dimension[] dimensions)
    {
        var positions = new Dictionary<LCSceneObject, Vector3>();
        dimensions.ForEach(dim => 
        { 
            // Dimensions with no instance are skipped, so the result can hold fewer entries than
            // were requested.
            if (DimensionsMap.TryGetValue(dim, out LCSceneObject obj))
            {
                positions[obj] = Step * dim;
            }
        });
        return positions;
    }

    #endregion


    /// <summary>
    /// Gets min volume size of by all its instances.
    /// </summary>
    /// <returns></returns>
    public virtual Vector3 GetMinSize()
    {
        // This assumes every instance has the size of the first one.
        Vector3 sizeOfInstance = GetSizeOfInstance();
        return new Vector3(sizeOfInstance.X * _dimensions.X, sizeOfInstance.Y * _dimensions.Y, sizeOfInstance.Z * _dimensions.Z);
    }

    /// <summary>
    /// Gets size of a single instance (X,Y,Z)
    /// </summary>
    protected Vector3 GetSizeOfInstance() 
    {
        // This throws InvalidOperationException when the cluster has no instances.
        return DimensionsMap.First().Value.GetSize(); 
    }

    /// <summary>
    /// Get Boundary box of all instances
    /// </summary>
    public override BoundingBox GetBoundingBox()
    {
        return BoundingBox.GetUnionBoundingBox(this.GetInstances().ConvertAll(h => h.GetBoundingBox()));
    }

    /// <summary>
    /// Gets map with ids of all instances of cluster by their dimension
    /// </summary>
    public Dictionary<Dimension, int> GetMapping()
    {
        return DimensionsMap.ToDictionary(h => h.Key, h => h.Value.Id);
    }

    public override Transforms GetSelectionTransforms()
    {
        Transforms selectionTransforms = GetGlobalTransforms(null);
        BoundingBox boundingBox = GetNotTransformedBoundingBox();
        // The center comes from the box transformed into global space, while the size is that of
        // the untransformed box.
        return new Transforms(boundingBox.GetInclusiveBox(selectionTransforms.GetMatrix()).GetCenter(), selectionTransforms.Orientation,
            boundingBox.GetSize());
    }

    public override void Clear()
    {
        base.Clear();
        // The base is cleared first, then the instance map.
        DimensionsMap.Clear();
    }



    #region For Save and load

    /// <summary>
    /// Keeps the ids of the instances and their cells, in map order, for RestoreInstances.
    /// </summary>
    public override void Save(string projectFolderPath)
    {
        base.Save(projectFolderPath);
        Dictionary<Dimension, int> mapping = GetMapping();
        ChildrenIdsForSave = mapping.Values.ToArray();
        ChildrenDimensionsForSave = string.Join(";", mapping.Keys);
    }

    /// <summary>
    /// Get old instance map, and new InstanceEntityLoadInfo which used for save
    /// </summary>
    public Tuple<Dictionary<int, LCSceneObject>, List<LCSaveLoadInstanceItem>> GetInstancesForSave()
    {
        List<LCSaveLoadInstanceItem> calculateResult = new List<LCSaveLoadInstanceItem>();


        Dictionary<int, LCSceneObject> instances = new Dictionary<int, LCSceneObject>();

        var list = GetInstances();
        // The loop starts at 1, so the first instance in map order gets no save item. In
        // RestoreInstances the first id that matches a loaded template object is restored from
        // that object directly.
        for (int index = 1; index < list.Count; index++)
        {
            var sceneObject = list[index];

            instances.Add(sceneObject.Id, sceneObject);

            List<LCSceneObject> allSceneObject = sceneObject.GetAllChildren<LCSceneObject>();
            List<int> ids = new List<int>();
            foreach (LCSceneObject obj in allSceneObject) 
            {
                // Dictionary.Add throws if two objects share an id.
                instances.Add(obj.Id, obj);
                // Ids are written depth-first: each object's id is followed by the instance ids of
                // its resources. RestoreInstances reads them back in the same order, so both walks
                // must return the objects identically.
                ids.Add(obj.Id);
                if(obj is LCSceneEntity sceneEntity)
                    foreach (ResourceData data in sceneEntity.ResourceDataList)
                    {
                        ids.Add(data.InstanceId);
                    }
            }

            LCSaveLoadInstanceItem save = new LCSaveLoadInstanceItem()
            {
                Id = sceneObject.Id,
                IsLocked = sceneObject.IsLocked,
                IsVisible = sceneObject.IsVisible,
                Name = sceneObject.Name,
                Transforms = new Transforms(sceneObject.Position,sceneObject.Orientation,sceneObject.OriginalScale),
                UserScale = sceneObject.UserScale,
                Pivot = sceneObject.PivotPoint,
                SaveParentId = sceneObject.ParentId,
                ChildrenIds =ids.ToArray()
            };
            calculateResult.Add(save);
        }
        return new (instances, calculateResult);
    }

    /// <summary>
    /// Restore dimension map from saved and restored instance templates
    /// </summary>
    /// <param name="primitives">Default objects (Instance template or group containing it)</param>
    protected void RestoreInstances(List<ISaveLoad> primitives)
    {
        DimensionsMap =new Dictionary<Dimension, LCSceneObject>();

        Dictionary<int, LCSceneObject> templateById = new Dictionary<int, LCSceneObject>();
        foreach (LCSceneObject child in primitives.OfType<LCSceneObject>())
        {
            // TryAdd keeps the first object when ids repeat. The ToDictionary below throws instead
            // on a repeated save-item id.
            templateById.TryAdd(child.Id, child);
        }

        Dictionary<int,LCSaveLoadInstanceItem> diffsById = primitives.OfType<LCSaveLoadInstanceItem>().ToDictionary(h=>h.Id,h=>h);

        LCSceneObject originalTemplate = null;

        // ChildrenDimensionsForSave and ChildrenIdsForSave are parallel: entry i of one matches
        // entry i of the other. The ids array must be at least as long as the dimension list.
        string[] dimensions = ChildrenDimensionsForSave.Split(';', StringSplitOptions.None);
        for (int i = 0; i < dimensions.Length; i++)
        {
            Dimension newDimension = new Dimension(dimensions[i]);

            int id = ChildrenIdsForSave[i];


            // A template must come before any save item in the lists, because save items are
            // cloned from the last template seen. Otherwise originalTemplate is still null.
            if (templateById.TryGetValue(id,out LCSceneObject original))
            {
                originalTemplate = original;
                originalTemplate.Parent = this;
                originalTemplate.Dimension = newDimension;
                foreach (LCSceneObject child in originalTemplate.GetAllChildren<LCSceneObject>())
                {
                    child.IsLocked = true;
                    child.IsLockFeatureEnabled = false;
                }
                DimensionsMap[newDimension] = originalTemplate;
            }
            else if (diffsById.TryGetValue(id, out LCSaveLoadInstanceItem diff))
            {
                // The save item is loaded here, before its fields are read.
                diff.Load(null,0,string.Empty);
                LCSceneObject newEntity = originalTemplate.Clone(this,true);

                newEntity.Position = diff.Transforms.Position;
                newEntity.Orientation = diff.Transforms.Orientation;
                newEntity.OriginalScale = diff.Transforms.Scale;
                newEntity.UserScale = diff.UserScale;
                newEntity.PivotPoint.Position = diff.Pivot.Position;
                newEntity.PivotPoint.Orientation = diff.Pivot.Orientation;
                newEntity.IsLocked = diff.IsLocked;
                newEntity.IsVisible = diff.IsVisible;

                newEntity.Id = diff.Id;
                int currentId = newEntity.Id;
                var allObj = newEntity.GetAllChildren<LCSceneObject>().ToList();

                int[] ids = diff.ChildrenIds;
                int currentIndex = 0;
                foreach (LCSceneObject obj in allObj) 
                {
                    obj.IsLockFeatureEnabled = false;
                    obj.IsLocked = true;
                    // Children take their visibility from the restored instance, and are locked
                    // with the lock feature turned off, as templates are.
                    obj.IsVisible = newEntity.IsVisible;
                    // With saved ids, they are taken in the order GetInstancesForSave wrote them.
                    // The list must hold one id per object plus one per resource, or indexing runs
                    // past its end.
                    if (ids!=null && ids.Any())
                    {
                        obj.Id = ids[currentIndex];
                        currentIndex++;
                        if (obj is LCSceneEntity sceneObject)
                            foreach (ResourceData data in sceneObject.ResourceDataList)
                            {
                                data.InstanceId = ids[currentIndex];
                                currentIndex++;
                            }
                    }
                    else
                    {
                        // Without saved ids, ids are numbered upward from the instance id.
                        // Instance 50 with one child that has one resource gives the child 51 and
                        // the resource 52.
                        currentId++;
                        obj.Id = currentId;
                        if (obj is LCSceneEntity sceneObject)
                            foreach (ResourceData data in sceneObject.ResourceDataList)
                            {
                                currentId++;
                                data.InstanceId = currentId;
                            }
                    }

                }

                newEntity.Dimension = newDimension;
                DimensionsMap[newDimension] = newEntity;
            }
        }
        // Dimensions are not saved; they follow from the rebuilt map.
        SetDimensionsMap(DimensionsMap);
    }


    #endregion

    /// <summary>
    /// Gets offset transformation for instance options
    /// </summary>
    /// <param name="offset"></param>
    /// <returns></returns>
    protected Dictionary<LCSceneObject, Transforms> GetOffsetTransforms(Vector3 offset)
    {
        Dictionary<LCSceneObject, Transforms> transforms = new Dictionary<LCSceneObject, Transforms>();
        // The cluster moves by offset and each instance by -offset in its own pivot position.
        transforms[this] = PivotPoint.GetTransforms().GetOffsetTransform(offset);
        foreach ((Dimension _, LCSceneObject value) in DimensionsMap)
        {
            var childTransformPosition = value.PivotPoint.GetTransforms();
            childTransformPosition.Position -= offset;
            transforms[value] = childTransformPosition;
        }
        return transforms;

    }

    /// <summary>
    /// Remove instance from dictionary by key. Not Removing instance from logical tree
    /// </summary>
    protected LCSceneObject RemoveChild(Dimension key)
    {
        // Returns null when no instance sits at the key. The instance stays in the logical tree.
        if (!DimensionsMap.Remove(key,out LCSceneObject item)) return null;
        return item;
    }

    private void CheckStepOnMinSize()
    {
        // Each axis is clamped separately, and zero or negative components become MinStepSize.
        // (-5,2,0) becomes (0.001,2,0.001).
        if (_step.X < MinStepSize)
        {
            _step.X = MinStepSize;
        }
        if (_step.Y < MinStepSize)
        {
            _step.Y = MinStepSize;
        }
        if (_step.Z < MinStepSize)
        {
            _step.Z = MinStepSize;
        }
    }
}
