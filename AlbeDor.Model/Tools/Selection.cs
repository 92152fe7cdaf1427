/*
 * Keeps the current selection in the main 3D scene and works out several values from it: the scene
 * objects that get transformed, the lamps they contain, a bounding box, a selection type and a
 * transform box. Update builds the new object set in GetNewSelection and then recomputes the
 * derived state in a fixed order. Bounds come before type, and type before transforms, because
 * GetTransformsOfSelBox reads both. Notify then publishes the result to subscribers, the scene and
 * the lamp colours. Room and scene events either clear the selection or recompute only the bounds
 * and transform box.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;

using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace AlbeDor.Model.Tools
{
    public class Selection : ISelection
    {
        private readonly SceneManager _sceneManager;
        private readonly IRoomManager _roomManager;
        private readonly IColorsMap _colorsMap;
        /// <summary>
        /// Starts as identity, is replaced by Update and UpdateTransform, and is reset to identity
        /// by Clear.
        /// </summary>
        private Transforms _transforms = Transforms.Identity();
        /// <summary>
        /// Union box of the selected scene objects; GetSize, GetCenter and the group transform box
        /// all read it.
        /// </summary>
        private BoundingBox _bounds;

        public Selection(ILogicalTreeService logicalTreeService, IRoomManager roomManager, IColorsMap colorsMap)
        {
            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
            // Subscribing to the main 3D view tree's events keeps bounds and transforms in step
            // when objects are hidden, shown, moved or updated there.
            _sceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Main3DViewSingleton);
            _colorsMap = colorsMap ?? throw new ArgumentNullException(nameof(colorsMap));
            _roomManager.RoomChanged += OnRoomChanged;
            _sceneManager.ObjectsTransformed += OnObjectsTransformed;
            _sceneManager.ObjectsShowed += OnLogicalTreeObjectsShowed;
            _sceneManager.ObjectsHid += OnLogicalTreeObjectsHid;
            _sceneManager.ObjectsUpdated += LogicalTreeObjectsUpdated;
        }

        public List<LCObject> Objects { get; private set; } = new();
        public List<LCSceneObject> TransformationObjects { get; private set; } = new();
        public List<LCLamp> Lamps { get; private set; } = new();
        public Transforms GetTransforms => _transforms.Clone();
        public bool IsCtrlHold { get; set; }
        public bool IsShiftHold { get; set; }
        public SelectionType Type { get; private set; }

        public event EventHandler Changed;
        public event EventHandler<TransformsEventArgs> TransformBoxChanged;

        /// <summary>
        /// Raises Changed and TransformBoxChanged, then marks the transformation objects as
        /// selected in the scene. When only selected luminaries may be lit, every lamp in the scene
        /// is switched off first. Only then are the selected lamps with IsLightOn switched back on,
        /// so this order matters.
        /// </summary>
        public void Notify()
        {
            Changed?.Invoke(this, EventArgs.Empty);
            NotifyTransformBoxChanged();
            _sceneManager.SelectSceneObjects(TransformationObjects);
            if (_roomManager.OnlySelectedLuminariesAreOn)
            {
                _colorsMap.SwitchOffLampsOnScene(_sceneManager.GetPrimitives<LCLamp>().ToArray());
                _colorsMap.SwitchOnLampsOnScene(Lamps.Where(x => x.IsLightOn).ToArray());
            }
            LCApplication.InvalidateRequerySuggested();
        }

        private void NotifyTransformBoxChanged()
        {
            TransformBoxChanged?.Invoke(this, new TransformsEventArgs(_transforms));
        }

        public T GetSingleObject<T>() where T : class
        {
            // Returns the first object of type T, or null. The single-object cases of
            // GetTransformsOfSelBox rely on this.
            return Objects.OfType<T>().FirstOrDefault();
        }

        public ClusterTypes GetClusterType()
        {
            return GetClusterType(TransformationObjects);
        }

        private ClusterTypes GetClusterType(IEnumerable<LCObject> objs)
        {
            var objects = objs.ToArray();
            // The type is Radial only when the set is non-empty and every object is
            // LCRadialCluster. An empty set gives Rectangular, and so does one radial cluster
            // mixed with any other object.
            if (objects.Length == 0 || !objects.All(x => x is LCRadialCluster))
            {
                return ClusterTypes.Rectangular;
            }
            return ClusterTypes.Radial;
        }

        /// <summary>
        /// Replaces Objects with the merged set, then derives TransformationObjects and Lamps from
        /// the current room's tree. Bounds, Type and _transforms are computed in that order before
        /// Notify publishes them.
        /// </summary>
        public void Update(IEnumerable<LCObject> newSelection, SelectionOption selectionOption = SelectionOption.New)
        {
            var objs = GetNewSelection(newSelection, selectionOption);
            Objects = objs;
            TransformationObjects = _roomManager.CurrentRoom.GetSelectableSceneObjectsFromTree(
                Objects.OfType<LCSceneObject>()).ToList();
            Lamps = GetLampsOfSceneObjects(TransformationObjects);

            var cameras = Objects.OfType<Camera>().ToList();
            // The scene camera follows the selection only when exactly one camera is selected. Two
            // or more cameras leave it unchanged.
            if (cameras.Count == 1)
            {
                var camera = cameras.First();
                _sceneManager.UpdateCamera(camera);
            }

            _bounds = GetBounds(TransformationObjects);
            // Any Raster in Objects forces the Raster type, whatever the scene objects are.
            Type = Objects.OfType<Raster>().Any() ? SelectionType.Raster : GetSelectionType(TransformationObjects);
            _transforms = GetTransformsOfSelBox();
            Notify();
        }

        /// <summary>
        /// Runs the same merging and typing as Update but changes no state. A caller can learn the
        /// resulting type and cluster type before committing.
        /// </summary>
        public SelectionType GetPreviewType(IEnumerable<LCObject> newSelection, SelectionOption selectionOption, out ClusterTypes newClusterType)
        {
            var objs = GetNewSelection(newSelection, selectionOption);
            var transformationObjects = _roomManager.CurrentRoom.GetSelectableSceneObjectsFromTree(
                objs.OfType<LCSceneObject>()).ToList();
            newClusterType = GetClusterType(transformationObjects);
            return objs.OfType<Raster>().Any() ? SelectionType.Raster : GetSelectionType(transformationObjects);
        }

        public Vector3 GetSize() => _bounds.GetSize();
        public Vector3 GetCenter() => _bounds.GetCenter();
        public BoundingBox GetBounds() => _bounds;

        /// <summary>
        /// Compares the selected ids with nids regardless of order. nids is sorted in place, so the
        /// caller's list is reordered. For example, Objects with ids 5 and 2 against nids [2, 5]
        /// returns false. With ids 2 and 2 against [2, 5], the sorted lists differ at index 1, so
        /// it returns true.
        /// </summary>
        public bool SelectionIfChanged(ref List<int> nids)
        {
            if (Objects.Count != nids.Count) return true;
            // The counts already match here, so two empty lists count as unchanged.
            if (Objects.Count == 0) return false;
            List<int> hs = Objects.ConvertAll(h => h.Id);
            hs.Sort(); nids.Sort();
            for (int i = 0; i < hs.Count; i++)
                if (hs[i] != nids[i]) return true;
            return false;
        }

        /// <summary>
        /// Recomputes bounds from every LCSceneObject in Objects, not from TransformationObjects.
        /// It keeps the current Type and does not call Notify.
        /// </summary>
        public void UpdateTransform()
        {
            _bounds = GetBounds(Objects.OfType<LCSceneObject>().ToList());
            _transforms = GetTransformsOfSelBox();
            NotifyTransformBoxChanged();
        }

        /// <summary>
        /// Returns the object itself if it is selected directly. Otherwise it returns the first
        /// transformation object that has it among its descendants, and null if none does.
        /// </summary>
        public LCSceneObject FindAssociatedSceneObjectInSelection(LCSceneObject sceneObject)
        {
            if (sceneObject == null) return null;
            if (TransformationObjects.Contains(sceneObject))
            {
                return sceneObject;
            }
            foreach (var t in TransformationObjects)
            {
                if (t.GetAllChildren<LCSceneObject>().Contains(sceneObject))
                {
                    return t;
                }
            }
            return null;
        }

        private void OnRoomChanged(Room room)
        {
            Clear();
        }

        private void LogicalTreeObjectsUpdated(object sender, UpdateObjectsEventArgs e)
        {
            // A RemoveAll update empties the selection. Other updates republish it only when at
            // least one object was reported.
            if (e.Action == InformAction.RemoveAll)
            {
                Clear();
                return;
            }
            if (e.Objects.Count > 0)
            {
                Notify();
            }
        }

        private void OnLogicalTreeObjectsHid(object sender, EventArgs e)
        {
            UpdateTransform();
        }

        private void OnLogicalTreeObjectsShowed(object sender, EventArgs e)
        {
            UpdateTransform();
        }

        private void OnObjectsTransformed(object sender, EventArgs e)
        {
            // Lamp colour ids are refreshed before the transform box is rebuilt.
            if(_roomManager.HighlightLampFirstPixel)
            {
                _colorsMap.UpdateLampColorId();
            }
            UpdateTransform();
        }

        private Transforms GetTransformsOfSelBox()
        {
            // A Raster selection has no box of its own, so the box is chosen from the type of its
            // scene objects.
            var currentSelectionType = Type;
            if (Type == SelectionType.Raster)
            {
                currentSelectionType = GetSelectionType(TransformationObjects);
            }
            switch (currentSelectionType)
            {
                case SelectionType.None:
                    return Transforms.Identity();
                case SelectionType.Heterogeneous:
                case SelectionType.Cluster:
                case SelectionType.Homogeneous:
                {
                    // Group-like types get an unrotated box at the bounds' centre, sized to the
                    // bounds.
                    return new Transforms(GetCenter(), Quaternion.Identity, GetSize());
                }
                case SelectionType.StandaloneSceneObject:
                case SelectionType.SingleInstance:
                {
                    // A single object uses its own selection transforms, taken from the first
                    // LCSceneObject in Objects.
                    return GetSingleObject<LCSceneObject>().GetSelectionTransforms();
                }
            }
            return new Transforms(GetCenter(), Quaternion.Identity, GetSize());
        }

        /// <summary>
        /// Expands StoredSelection entries into their entities and Raster entries into the lamps
        /// their projection mapping names. Next it applies Append or Remove against the current
        /// Objects, and in cluster manipulation mode it adds parent clusters. Finally it removes
        /// duplicates and filters the result through the current room.
        /// </summary>
        private List<LCObject> GetNewSelection(IEnumerable<LCObject> newSelection, SelectionOption selectionOption)
        {
            if (newSelection == null)
            {
                newSelection = new List<LCObject>();
            }
            var objToSelect = newSelection.ToList();
            var fromRasterClick = new List<LCObject>();
            // Expanded objects are gathered from the request before the Append or Remove step and
            // merged at the end, so they appear in the result even with Remove.
            foreach (var obj in objToSelect)
            {
                if(obj is StoredSelection storedSelection)
                {
                    fromRasterClick.AddRange(storedSelection.Entities);
                }
                else if (obj is Raster raster)
                {
                    fromRasterClick.AddRange(_sceneManager.GetLcObjectsById(raster.ProjectionMapping.Select(x=>x.LampId).ToList()));
                }
            }
            switch (selectionOption)
            {
                case SelectionOption.Append:
                    // Append keeps the existing objects plus the new ones. Remove keeps the
                    // existing objects minus the given ones. New ignores the current selection.
                    objToSelect = Objects.Union(objToSelect).Distinct().ToList();
                    break;
                case SelectionOption.Remove:
                    objToSelect = Objects.Except(objToSelect).Distinct().ToList();
                    break;
                default:
                    break;
            }
            if (_roomManager.CurrentRoom.RoomState.IsManipulationTypeCluster)
            {
                var clusters = objToSelect.OfType<LCBaseCluster>().ToList();
                // Selecting a member of a cluster also selects that cluster. Duplicates left here
                // are removed by the later Distinct.
                foreach (var o in objToSelect.OfType<LCSceneObject>())
                {
                    if (o.Parent is LCBaseCluster cl)
                    {
                        clusters.Add(cl);
                    }
                }
                objToSelect.AddRange(clusters.Distinct());
            }
            var objsToSelect = objToSelect.Union(fromRasterClick).Distinct().ToList();
            // The room filter runs last, so objects added by expansion or cluster lookup are
            // filtered too.
            return _roomManager.CurrentRoom.FilterSelectableObjects(objsToSelect).ToList();
        }
        /// <summary>
        /// Classifies the transformation objects. Empty gives None. Two or more clusters give
        /// Heterogeneous. One cluster is Cluster only if every other object shares a single parent,
        /// and the first such object's parent is that cluster.
        /// </summary>
        private static SelectionType GetSelectionType(List<LCSceneObject> transObj)
        {
            if (transObj.Count == 0)
            {
                return SelectionType.None;
            }
            LCBaseCluster[] clUnsel = transObj.OfType<LCBaseCluster>().ToArray();
            LCSceneObject[] objs = transObj.Except(clUnsel).ToArray();
            if (clUnsel.Length > 0)
            {
                if (clUnsel.Length > 1)
                {
                    return SelectionType.Heterogeneous;
                }
                else if (objs.Length > 0)
                {
                    // Only the first non-cluster object is checked against the cluster. The
                    // GroupBy then makes sure the rest share that same parent.
                    if (objs[0].Parent != clUnsel.First())
                    {
                        return SelectionType.Heterogeneous;
                    }
                    else if (objs.GroupBy(a => a.Parent).Count() > 1)
                    {
                        return SelectionType.Heterogeneous;
                    }
                }
                return SelectionType.Cluster;
            }
            // No clusters: objects under different parents, for example two objects from two
            // different containers, give Heterogeneous.
            var g = objs.GroupBy(a => a.Parent).ToArray();
            if (g.Length > 1)
            {
                return SelectionType.Heterogeneous;
            }
            var obj = g[0];
            // A shared parent that exists and is not an LCSceneEntity gives Homogeneous for
            // several objects and SingleInstance for one. Otherwise one object is
            // StandaloneSceneObject and several are Heterogeneous.
            if (obj.Key != null && !(obj.Key is LCSceneEntity))
            {
                return obj.Count() > 1 ? SelectionType.Homogeneous : SelectionType.SingleInstance;
            }
            return obj.Count() == 1 ? SelectionType.StandaloneSceneObject : SelectionType.Heterogeneous;
        }

        public void Clear()
        {
            // Notify runs only if something was selected before, so clearing an empty selection
            // raises no events.
            var notEmpty = (Objects.Count > 0);
            TransformationObjects.Clear();
            Objects.Clear();
            Lamps.Clear();
            Type = SelectionType.None;
            _transforms = Transforms.Identity();
            _bounds = BoundingBox.Zero;
            if (notEmpty)
            {
                Notify();
            }
        }

        private static BoundingBox GetBounds(List<LCSceneObject> items)
        {
            // Bounds are the union of each object's bounding box.
            return BoundingBox.GetUnionBoundingBox(items.ConvertAll(x => x.GetBoundingBox()));
        }

        private static List<LCLamp> GetLampsOfSceneObjects(List<LCSceneObject> sceneObjects)
        {
            // The HashSet collapses lamps found both directly and as descendants, so each lamp
            // appears once. The order of the list follows the set's enumeration.
            var sceneObjectsFoundLamps = new HashSet<LCLamp>();
            foreach (var obj in sceneObjects)
            {
                if (obj is LCLamp lamp)
                {
                    sceneObjectsFoundLamps.Add(lamp);
                }
                else
                {
                    foreach (var containerLamp in obj.GetAllChildren<LCLamp>())
                    {
                        sceneObjectsFoundLamps.Add(containerLamp);
                    }
                }
            }
            return sceneObjectsFoundLamps.ToList();
        }
    }
}
