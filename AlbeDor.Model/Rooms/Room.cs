/*
 * Gives each application room (workspace) a common base: it filters scene objects down to what the
 * room lets the user interact with or select, and it saves, loads and deletes the room's layout
 * through the layout manager. Filter picks objects by type and lifts each accepted entity to its
 * topmost fixed ancestor. FilterSceneObjectsObjects then collapses a hierarchy so that no accepted
 * object appears together with its own ancestors or descendant entities. Each room owns its own
 * history and RoomState. Leaving saves the layout, clears the history and resets the gizmo before
 * another room becomes current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.History;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;

namespace AlbeDor.Model.Rooms
{
    public abstract class Room
    {
        /// <summary>
        /// layoutManager and modeAnalyzer must be non-null, but lcObjectsManager is not checked.
        /// History gets lcObjectsManager only when it is a SceneManager, and null otherwise.
        /// FilterTypes and CanRemoveTypes start empty, so until a derived room replaces
        /// FilterTypes, FilterTree passes only fixed clusters.
        /// </summary>
        protected Room(BaseLCObjectsManager lcObjectsManager, ILayoutManager layoutManager, IModeAnalyzer modeAnalyzer, IProjectManager projectManager)
        {
            _layoutManager = layoutManager ?? throw new ArgumentNullException(nameof(layoutManager));
            LCObjectsManager = lcObjectsManager;
            RoomState = new RoomState();
            History = new HistoryManager(projectManager, lcObjectsManager as SceneManager);
            ModeAnalyzer = modeAnalyzer ?? throw new ArgumentNullException(nameof(modeAnalyzer));
            FilterTypes = System.Type.EmptyTypes;
            CanRemoveTypes = System.Type.EmptyTypes;
        }

        public abstract Rooms Type { get; }

        public BaseLCObjectsManager LCObjectsManager { get; }

        public HistoryManager History { get; }

        public RoomState RoomState { get; }

        public IModeAnalyzer ModeAnalyzer { get; }

        public virtual bool IsHighlightFirstPixelSupport => true;

        public Type[] FilterTypes { get; protected set; }

        /// <summary>
        /// Starts as null, and Filter throws ArgumentNullException while it is null. A derived room
        /// must set it before FilterSelectableObjects is called.
        /// </summary>
        protected Type[] SelectableTypes { get; set; }

        public Type[] CanRemoveTypes { get; protected set; }

        /// <summary>
        /// <para>Функция отбора из коллекции объектов объектов проверяет следует ли выбирать объект из коллекции</para>
        /// <para>Отбор идет по </para> <see cref="FilterTypes"/>
        /// </summary>
        public virtual IEnumerable<LCObject> FilterTree(IEnumerable<LCObject> coll) =>
            Filter(coll, FilterTypes);

        /// <summary>
        /// Results go into a HashSet, so an object reached twice (for example, the same fixed
        /// ancestor reached from several children) appears once, and input order is not kept.
        /// </summary>
        private static IEnumerable<LCObject> Filter(IEnumerable<LCObject> coll, Type[] availableTypes)
        {
            if(availableTypes == null) throw new ArgumentNullException(nameof(availableTypes));
            if(coll == null) throw new ArgumentNullException(nameof(coll));

            var lst = coll.ToList();
            // initial filter
            var availableInteracted = new HashSet<LCObject>();
            foreach(var o in lst)
            {

                Type[] objTypes;
                if(o is LCBaseCluster clusterObj)
                {
                    // A cluster must match on its own type and on its first instance's type. A
                    // cluster with no instances adds a null entry, which a list of real types
                    // never contains, so that cluster fails the type check.
                    objTypes = new Type[] {clusterObj.GetType(), clusterObj.GetInstances().FirstOrDefault()?.GetType()};
                    // Fixed clusters are added before the type check, so they pass whatever
                    // availableTypes holds.
                    if(clusterObj.IsFixed) availableInteracted.Add(clusterObj);
                } 
                else
                {
                    objTypes = new [] { o.GetType() };
                }

                if(objTypes.All(a => availableTypes.Contains(a)))
                {
                    // The topmost fixed ancestor
                    if(o is LCSceneEntity entity)
                    {
                        // The loop runs all the way to the root without stopping, so r ends at the
                        // highest ancestor that is fixed or always fixed, or at the entity itself
                        // if there is none. Example: E under fixed P, P under unfixed Q, Q under
                        // fixed R gives R.
                        LCSceneObject ancestor = entity, r = entity;
                        while((ancestor = ancestor.Parent) != null)
                        {
                            if((ancestor is LCSceneEntity ancestorCast && ancestorCast.IsAlwaysFixed) || ancestor.IsFixed) r = ancestor;
                        }
                        availableInteracted.Add(r);
                    }
                    else availableInteracted.Add(o);
                }
            }

            return availableInteracted;
        }

        public virtual IEnumerable<LCObject> FilterSelectableObjects(IEnumerable<LCObject> coll) =>
            FilterSceneObjectsObjects(Filter(coll, SelectableTypes));

        /// <summary>
        ///  objects должны соответствовать комнате (фильтр по BaseLCObjects)
        /// </summary>
        /// <param name="objects"></param>
        private static IEnumerable<LCObject> FilterSceneObjectsObjects(IEnumerable<LCObject> objects)
        {
            // Keyed by Id. Add throws ArgumentException when the Id is already present, while the
            // indexer assignments overwrite.
            var filteredObjects = new Dictionary<int, LCObject>();

            foreach(var obj in objects)
            {
                if(obj == null) continue;
                if(!(obj is LCSceneObject sceneObject))
                {
                    filteredObjects.Add(obj.Id, obj);
                    continue;
                }

                // ensure we don't have child bo in list
                foreach(var x in sceneObject.GetAllChildren<LCSceneEntity>())
                {
                    filteredObjects.Remove(x.Id);
                }

                var isNewInstance = true;

                var allParents = sceneObject.GetAllParents();
                // The walk starts at sceneObject itself and stops at the first object already in
                // the dictionary. Example: A has children B and E, B has children C and D, the
                // dictionary holds A, and C arrives. A is found, so B (an ancestor of C) is
                // expanded to C and D, E is added, A is removed, and C's siblings C and D are set,
                // which leaves {C, D, E}.
                for(var parent = sceneObject; parent != null; parent = parent.Parent)
                {
                    if(filteredObjects.ContainsKey(parent.Id))
                    {
                        // mean parent already is in list
                        // we replace all siblings elements with yourself parents
                        foreach(var pobj in parent.GetChildren())
                        {
                            if(allParents.Contains(pobj))
                            {
                                foreach(var item in pobj.GetChildren())
                                {
                                    if(!allParents.Contains(item))
                                        filteredObjects[item.Id] = item;
                                }
                            } 
                            else
                                filteredObjects.Add(pobj.Id, pobj);
                        }
                        filteredObjects.Remove(parent.Id);
                        // We select the topmost for everything
                        foreach(var itm in sceneObject.Parent.GetChildren())
                            filteredObjects[itm.Id] = itm;

                        isNewInstance = false;
                        break;
                    }
                }
                if(isNewInstance)
                {
                    filteredObjects.Add(sceneObject.Id, sceneObject);
                }
            }

            return filteredObjects.Values;
        }

        /// <summary>
        /// Keeps only the objects the user can pick from a viewport hit set. Entities are replaced
        /// by their nearest lock-enabled ancestor (or themselves), and that ancestor is dropped
        /// when it is locked or when no ancestor up the entity chain has the lock feature enabled.
        /// </summary>
        public IEnumerable<LCObject> GetSelectableSceneObjectsFromViewPorts(IEnumerable<LCObject> coll)
        {
            var coll_ = coll.ToList();
            var lst = FilterTree(coll_).ToList();
            List<LCObject> ret = new();
            foreach(var o in lst)
            {
                if(o is LCSceneEntity entity)
                {
                    var root = entity;
                    // The climb stops at the first entity with the lock feature enabled, or at the
                    // first parent that is not an LCSceneEntity.
                    if(!root.IsLockFeatureEnabled)
                    {
                        while ((root.Parent is LCSceneEntity t))
                        {
                            root = t;
                            if (root.IsLockFeatureEnabled) break;
                        }
                    }

                    if(root.IsLocked || !root.IsLockFeatureEnabled) continue;

                    // In Part mode, a root is selectable only if every descendant entity with
                    // resource data is also in the original hit set.
                    if(RoomState.SelectMode == SelectMode.Part)
                    {
                        var children = root.GetAllChildren<LCSceneEntity>();
                        // Rebuilt for each root. ToDictionary throws ArgumentException if coll
                        // holds two objects with the same Id.
                        var viewportsChildrenDict = coll_.ToDictionary(x => x.Id, x => x);
                        var withoutviewport = false;
                        foreach(var x in children)
                        {
                            if(x.ResourceDataList.Count > 0 && !viewportsChildrenDict.ContainsKey(x.Id))
                            {
                                withoutviewport = true; break;
                            }
                        }
                        if(withoutviewport) continue;
                    }

                    // Two entities that lead to the same root each add it, so ret can contain
                    // repeats.
                    ret.Add(root);
                }
                else
                {
                    ret.Add(o);
                }
            }

            return ret;
        }

        /// <summary>
        /// The result is a materialized list, so later changes to visibility or lock state do not
        /// alter it.
        /// </summary>
        public virtual IEnumerable<LCSceneObject> GetSelectableSceneObjectsFromTree(IEnumerable<LCSceneObject> sceneObjects) =>
            sceneObjects.Where(x => x.IsVisible && !x.IsLocked && x.IsLockFeatureEnabled).ToList();

        /// <summary>
        /// True whenever FilterTree yields anything. For an entity, that may be its fixed ancestor
        /// rather than the entity itself.
        /// </summary>
        public bool IsAvailable(LCSceneObject sceneObject) => FilterTree(new LCSceneObject[]{sceneObject}).Any();

        public void LoadLayout()
        {
            _layoutManager.LoadLayout(Type);
        }

        public void SaveLayout()
        {
            _layoutManager.SaveLayouts(Type);
        }
        public void DeleteLayout()
        {
            _layoutManager.DeleteLayouts(Type);
        }

        /// <summary>
        /// The layout is saved before the history is cleared, and the room keeps its RoomState
        /// object, with only the gizmo reset.
        /// </summary>
        public void Leaving()
        {
            SaveLayout();
            History.Clear();
            RoomState.ResetGizmo();
        }

        private readonly ILayoutManager _layoutManager;
    }
}
