/*
 * Models a scene node that owns resource references (mesh, instance and material ids) and a tree
 * of child entities. It derives selection boxes, sizes and aggregated id sets from that tree. At
 * runtime the references live in ResourceDataList; Save flattens them into three parallel id
 * arrays, and Load turns those back into ResourceData entries after the base state loads.
 * Descendant traversals go through GetAllChildren, which walks Children depth-first and never
 * includes the entity itself. Clone copies this entity's own fields and resources, hands shared
 * scene state to BaseClone, then clones the children beneath the new copy.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace AlbeDor.Model.Entities.Drawable
{
    /// <summary>
    /// Designed for serialization purposes.
    /// Scene entity needed to be represented as class with "set" and "get" for each field
    /// </summary>
    public class LCSceneEntity : LCSceneObject
    {
        #region SaveLoad fields
        /// <summary>
        /// Parallel to _resourceLocatorIds and _resourceMaterialIds: index i in all three arrays
        /// describes the same ResourceData entry.
        /// </summary>
        [SaveLoad]
        protected int[] _resourceInstanceIds;
        [SaveLoad]
        protected int[] _resourceLocatorIds;
        [SaveLoad]
        protected int[] _resourceMaterialIds;
        #endregion

        #region Events
        public event EventHandler IlluminableChanged;
        #endregion

        #region Private fields
        private bool _illuminable = true;
        #endregion

        #region Constructors
        public LCSceneEntity()
        {
            ResourceDataList = new HashSet<ResourceData>();
            Children = new HashSet<LCSceneEntity>();

            //LCSceneEntity can't be modified by any QuoteSystem
            IsFixed = true;
        }

        /// <summary>
        /// Rebuilds an entity from stored values. Resources stay empty until Load reads the three
        /// id arrays, and transforms.Scale becomes OriginalScale rather than UserScale.
        /// </summary>
        public LCSceneEntity(int id,
                      string name,
                      int parentId,
                      float extrusion,
                      Transforms transforms,
                      bool illuminable,
                      MeasureUnits measureUnits,
                      bool isLocked,
                      bool isVisible,
                      Pivot pivot,
                      System.Numerics.Vector3 userScale,
                      bool isAlwaysFixed,
                      bool isFixed,
                      int[] resInstanceIds,
                      int[] resMeshesIds,
                      int[] resMaterialIds,
                      bool isLuminarySurface,
                      Vector3 boundsMin,
                      Vector3 boundsMax
            )
        {
            Id = id;
            Name = name;
            SaveParentId = parentId;
            Extrusion = extrusion;

            Position = transforms.Position;
            Orientation = transforms.Orientation;
            OriginalScale = transforms.Scale;

            // Setters that raise change events run before any handler can be attached, so no
            // notifications go out here.
            Illuminable = illuminable;
            MeasurementUnits = measureUnits;
            IsLocked = isLocked;
            IsVisible = isVisible;
            PivotPoint = pivot;
            UserScale = userScale;
            IsAlwaysFixed = isAlwaysFixed;
            IsFixed = isFixed;
            _resourceInstanceIds = resInstanceIds;
            // The mesh id array is kept as locator ids; Load reads it back into
            // ResourceData.MeshId.
            _resourceLocatorIds = resMeshesIds;
            _resourceMaterialIds = resMaterialIds;
            IsLuminarySurface = isLuminarySurface;
            Bounds = new(boundsMin, boundsMax);
            ResourceDataList = new HashSet<ResourceData>();
            Children = new HashSet<LCSceneEntity>();
        }
        #endregion

        #region Public properties

        /// <summary>
        /// This is property for persistent save
        /// </summary>
        [SaveLoad]
        public virtual bool IsAlwaysFixed { get; set; }

        /// <summary>
        /// This field stores Id from repository catalog.
        /// </summary>
        [SaveLoad]
        public string RepositoryItemId { get; set; }

        /// <summary>
        /// Leave in ResourceData class
        /// </summary>
        [SaveLoad]
        public int DrawingDataId { get; set; }

        /// <summary>
        /// Represent primitive category, which is used in SpecLoad to report.
        /// </summary>
        public SceneEntityCategories Category { get; set; }
        
        [SaveLoad]
        public bool Illuminable
        {
            get => _illuminable;
            set
            {
                if (_illuminable == value)
                {
                    return;
                }

                _illuminable = value;
                IlluminableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public float Extrusion { get; set; }

        /// <summary>
        /// Light source will be placed on the surfaces, that have this property set to true.
        /// </summary>
        [SaveLoad]
        public bool IsLuminarySurface { get; set; }

        /// <summary>
        /// Get-only, so each set lives as long as the entity. Callers change it through
        /// AddResourceData or AddChild, and adding an element equal to one already present does
        /// nothing.
        /// </summary>
        public HashSet<ResourceData> ResourceDataList { get; }
        public HashSet<LCSceneEntity> Children { get; }

        /// <summary>
        /// For clusters return Name + [Count]
        /// </summary>
        public override string DisplayName
        {
            get
            {
                string displayName = Name;

                // The parent type picks the suffix. With Dimension.X = 2 under a radial cluster,
                // an entity named Lamp shows as "Lamp [3]". Under a Cartesian cluster the suffix
                // comes from Dimension.GetPositionDisplayString; under any other parent the plain
                // Name is returned.
                if (Parent is LCRadialCluster)
                {
                    displayName = $"{Name} [{Dimension.X + 1}]";
                }
                else if (Parent is LCCartesianCluster)
                {
                    displayName = $"{Name} {Dimension.GetPositionDisplayString}";
                }

                return displayName;
            }
        }
        #endregion

        #region Public methods

        public void AddChild(LCSceneEntity child)
        {
            Children.Add(child);
        }

        public void RemoveChild(LCSceneEntity child)
        {
            Children.Remove(child);
        }

        public void AddResourceData(ResourceData resourceData)
        {
            ResourceDataList.Add(resourceData);
        }

        public override Transforms GetSelectionTransforms()
        {
            // Builds two unions from the same members: a world-aligned box whose center becomes
            // the selection position, and a box in this entity's own frame whose scaled size
            // becomes the selection size. The result is therefore oriented like this entity rather
            // than axis-aligned.
            List<LCSceneObject> groupMembers = GetAllLCObjects<LCSceneObject>();

            List<BoundingBox> allInclusiveBoxes = new();
            List<BoundingBox> rotatedAroundSelectedBoxes = new();

            foreach (LCSceneObject member in groupMembers)
            {
                // Members with zero-size bounds are left out of both unions so they cannot stretch
                // or shift the box.
                if (member.Bounds.GetSize() == Vector3.Zero)
                {
                    continue;
                }

                allInclusiveBoxes.Add(member.Bounds.GetInclusiveBox(member.GetGlobalTransforms().GetMatrix()));

                // If the member is the root itself, its Bounds are already in its local frame.
                // Only rotate around 'this' for descendants.
                if (member == this)
                {
                    rotatedAroundSelectedBoxes.Add(member.Bounds);
                }
                else
                {
                    // GetGlobalTransforms(this) expresses the descendant relative to this entity,
                    // so its box is measured in this entity's frame.
                    rotatedAroundSelectedBoxes.Add(member.Bounds.GetInclusiveBox(member.GetGlobalTransforms(this).GetMatrix()));
                }
            }

            BoundingBox allObjectsBoundingBox = BoundingBox.GetUnionBoundingBox(allInclusiveBoxes);
            BoundingBox rotatedAroundSelectedBoundingBox = BoundingBox.GetUnionBoundingBox(rotatedAroundSelectedBoxes);

            Transforms rootGlobalTransform = GetGlobalTransforms();
            // The frame-relative box carries none of this entity's own scale, so the global scale
            // is applied here; for example, a 2×1×1 box with scale (2,2,2) gives a size of 4×2×2.
            System.Numerics.Vector3 newSize = rotatedAroundSelectedBoundingBox.GetSize() * rootGlobalTransform.Scale;

            return new Transforms(allObjectsBoundingBox.GetCenter(),
                                  rootGlobalTransform.Orientation,
                                  newSize);
        }

        public override System.Numerics.Vector3 GetSize()
        {
            Transforms globalTransforms = GetGlobalTransforms();
            // Gives the size in world units: the untransformed box size times the global scale,
            // without rotation. GetBoundingBox instead returns the box enclosing it after the full
            // global matrix.
            return GetNotTransformedBoundingBox().GetSize() * globalTransforms.Scale;
        }

        public override BoundingBox GetBoundingBox()
        {
            return GetNotTransformedBoundingBox().GetInclusiveBox(GetGlobalTransforms().GetMatrix());
        }

        public override List<LCSceneObject> GetChildren()
        {
            // Returns direct children only; GetAllChildren returns every descendant.
            return Children.Cast<LCSceneObject>().ToList();
        }

        /// <summary>
        /// Find all LCSceneEntity recursively
        /// </summary>
        public override List<T> GetAllChildren<T>()
        {
            // Collects descendants parents-first, excluding this entity; OfType then keeps only
            // those of type T.
            List<LCSceneEntity> items = new List<LCSceneEntity>();
            FindChildrenRecursive(this, ref items);
            return items.OfType<T>().ToList();
        }

        public LCSceneEntity FindChildByResourceLocatorId(int resLocatorId)
        {
            // Searches descendants only, not this entity's own resources, and returns the first
            // child holding the mesh id, or null if none does.
            foreach (LCSceneEntity child in GetAllChildren<LCSceneEntity>())
            {
                foreach (ResourceData resData in child.ResourceDataList)
                {
                    if (resData.MeshId == resLocatorId)
                    {
                        return child;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This method is used to retrieve instance identifiers from scene entity.
        /// It iterates over its children to collect identifiers stored in child entities. 
        /// DO NOT actually remove ids that are already existing in project, as it may happen that multiple entities have same instanceId.
        /// </summary>
        public List<int> GetAllInstanceIds()
        {
            // A List, unlike the mesh and material sets below, so an instance id shared by several
            // entries appears once per entry.
            List<int> instanceIds = new List<int>();

            instanceIds.AddRange(ResourceDataList.Select(x => x.InstanceId));

            foreach (LCSceneEntity child in GetAllChildren<LCSceneEntity>().ToList())
            {
                instanceIds.AddRange(child.ResourceDataList.Select(x => x.InstanceId));
            }

            return instanceIds;
        }

        /// <summary>
        /// Returns list of mesh locator ids, these MUST be in the drawing.
        /// Iterates over all scene children.
        /// </summary>
        public HashSet<int> GetAllMeshIds()
        {
            // A HashSet, so a mesh used by several entities is listed once.
            HashSet<int> meshesIds = new();

            foreach (ResourceData resData in ResourceDataList)
            {
                meshesIds.Add(resData.MeshId);
            }

            foreach (LCSceneEntity child in GetAllChildren<LCSceneEntity>())
            {
                foreach (ResourceData resData in child.ResourceDataList)
                {
                    meshesIds.Add(resData.MeshId);
                }
            }

            return meshesIds;
        }

        /// <summary>
        /// Returns list of material ids, these can be in repository but not be in drawing.
        /// Iterates over all scene children.
        /// </summary>
        public HashSet<int> GetAllMaterialIds()
        {
            // Includes 0 for any entry whose material id was missing when it was loaded.
            HashSet<int> meshesIds = new();

            foreach (ResourceData resData in ResourceDataList)
            {
                meshesIds.Add(resData.MaterialId);
            }

            foreach (LCSceneEntity child in GetAllChildren<LCSceneEntity>())
            {
                foreach (ResourceData resData in child.ResourceDataList)
                {
                    meshesIds.Add(resData.MaterialId);
                }
            }

            return meshesIds;
        }

        private static void FindChildrenRecursive(LCSceneEntity sceneEntity,
                                                  ref List<LCSceneEntity> items)
        {
            // Pre-order traversal: each child is added before its own children.
            foreach (LCSceneEntity child in sceneEntity.Children)
            {
                items.Add(child);
                FindChildrenRecursive(child, ref items);
            }
        }

        public override void Save(string projectFolderPath)
        {
            // The base state is saved first. The three arrays are then filled from the same
            // unchanged ResourceDataList, so their order, and each index, lines up.
            base.Save(projectFolderPath);
            _resourceInstanceIds = ResourceDataList.Select(x => x.InstanceId).ToArray();
            _resourceLocatorIds = ResourceDataList.Select(x => x.MeshId).ToArray();
            _resourceMaterialIds = ResourceDataList.Select(x => x.MaterialId).ToArray();
        }

        public override void Load(List<ISaveLoad> primitives,
                                  int indexInPrimitives,
                                  string projectFolderPath)
        {
            base.Load(primitives, indexInPrimitives, projectFolderPath);

            // An entity with no locator array adds no resources.
            if (_resourceLocatorIds == null)
            {
                return;
            }

            for (int i = 0; i < _resourceLocatorIds.Length; i++)
            {
                int resourceLocatorId = _resourceLocatorIds[i];
                // Instance ids are read at the same index, so that array must be at least as long
                // as the locator ids.
                int instanceId = _resourceInstanceIds[i];
                int materialId = 0;

                // Material ids are optional per entry: locators [5, 6], instances [10, 11] and
                // materials [7] give (5, 10, 7) and (6, 11, 0).
                if (_resourceMaterialIds != null && _resourceMaterialIds.Length > i)
                {
                    materialId = _resourceMaterialIds[i];
                }

                // Adds to the existing set rather than replacing it.
                AddResourceData(new ResourceData()
                {
                    MeshId = resourceLocatorId,
                    InstanceId = instanceId,
                    MaterialId = materialId,
                });
            }
        }

        /// <summary>
        /// It is important to call BaseClone at the end.
        /// Inherited entities like LCArea, LCSensor must call BaseClone at the end AND also clone all fields.
        /// </summary>
        public override LCSceneObject Clone(LCSceneObject parent, bool calculateScale = true)
        {
            // Copies this class's own values; each ResourceData is cloned so the copy does not
            // share entries with the source.
            LCSceneEntity clone = new()
            {
                DrawingDataId = this.DrawingDataId,
                Illuminable = this.Illuminable,
                RepositoryItemId = this.RepositoryItemId,
                IsAlwaysFixed = this.IsAlwaysFixed,
                IsLuminarySurface = this.IsLuminarySurface,
                Extrusion = this.Extrusion,
            };

            foreach (ResourceData resData in ResourceDataList)
            {
                ResourceData newResourceData = resData.Clone();
                clone.AddResourceData(newResourceData);
            }

            // BaseClone receives the new entity with its resources already attached; children are
            // cloned after it returns.
            BaseClone(parent, clone, calculateScale);

            foreach (LCSceneEntity childEntity in Children)
            {
                // Each child is cloned with the new entity as parent and calculateScale false, so
                // only the top-level clone uses the caller's flag. Each child's own Clone recurses
                // further down.
                clone.AddChild(childEntity.Clone(clone, calculateScale: false) as LCSceneEntity);
            }

            return clone;
        }
        #endregion
    }
}
