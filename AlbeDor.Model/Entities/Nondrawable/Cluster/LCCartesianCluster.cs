/*
 * Arranges copies of one scene entity in a grid of columns, rows and layers, with each copy keyed
 * by its grid index in DimensionsMap and placed at that index times Step. Building from an entity
 * registers the cluster, copies the entity and stores the copy at index zero. Count changes arrive
 * directly or are derived from a resized bounding box, and all of them go through
 * OnChangeDimensions. That method removes instances outside the kept range, clones new ones from
 * the first instance up to the instance limit, shifts indices back to start at zero, and records
 * the result through HistoryCommandBuilder. SetStep derives new spacing from a target size and
 * hands every new transform to one history command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using System.Numerics;
using AlbeDor.Global;

namespace AlbeDor.Model.Entities.Nondrawable.Cluster {
    /// <summary>
    /// Instances are looked up by grid index in DimensionsMap, and Dimensions holds the count per
    /// axis. After a change, OnChangeDimensions shifts the keys so the lowest index on each axis is
    /// 0.
    /// </summary>
    public class LCCartesianCluster : LCBaseCluster {
        /// <summary>
        /// Local transforms the first instance had when the cluster was built from an entity, or as
        /// read by the deserializing constructor. GetAddingInstances copies them onto every grown
        /// instance. It stays null on a cluster made by Clone, because Clone uses the one-argument
        /// constructor and cannot set it.
        /// </summary>
        public Transforms InitInstanceTransforms { get; private set; }
        /// <summary>
        /// Only its Orientation is read, to reset the pivot orientation of grown instances; pivot
        /// positions come from AddChild instead.
        /// </summary>
        public Transforms InitPivotInstanceTransforms { get; private set; }
        /// <summary>
        /// Serializes RecalculateInstances calls on this cluster.
        /// </summary>
        private readonly object _lockObjectForRecalculate = new object();
        /// <summary>
        /// Held by OnChangeDimensions so that one change computes its removals, additions, key
        /// shift and history commands before another starts. RecalculateInstances ends up holding
        /// both locks, while SetDimensions holds only this one.
        /// </summary>
        private readonly object _lockObjectForHistory = new object();

        public LCCartesianCluster() { }

        /// <summary>
        /// Leaves every other state at its defaults and does not register the cluster; Clone uses
        /// it and registers the object itself afterwards.
        /// </summary>
        public LCCartesianCluster(ISceneManager logicalTree) {
            LogicalTree = logicalTree;
        }

        // 创建新的集群，初始实例存在，更改维度时自动复制实例
        public LCCartesianCluster(LCSceneEntity sceneEntity, SceneManager logicalTree, Quaternion initInstanceRotation) {
            LogicalTree = logicalTree ?? throw new ArgumentNullException();
            // Registration happens before GetClusterInstance, which registers the copied instance
            // under this cluster's Id.
            LogicalTree.RegisterObject(this, 0);
            // The cluster starts as a single instance at index (0,0,0).
            Dimensions = new Dimension(1, 1, 1);
            LCSceneEntity instance = GetClusterInstance(sceneEntity);
            Name = sceneEntity.Name;

            Transforms pivotGlobalTransforms = sceneEntity.GetPivotGlobalTransforms();
            PivotPoint.Position = pivotGlobalTransforms.Position;
            // The pivot takes the entity's pivot orientation only when initInstanceRotation is the
            // identity. For any other rotation the pivot stays axis aligned, and the entity's
            // orientation shows up in the relative transform below.
            PivotPoint.Orientation = initInstanceRotation == Quaternion.Identity ? pivotGlobalTransforms.Orientation : Quaternion.Identity;
            // Computed after the pivot is set, because it is the entity pivot expressed in the
            // frame of the cluster pivot just assigned.
            Transforms relativeTransforms = TransformHelper.GetLocalTransform(sceneEntity.GetPivotGlobalTransforms(), GetPivotGlobalTransforms());
            // AddChild places the instance pivot at index times Step, which is zero here. The next
            // two lines then overwrite it with the relative transform, so this order must be kept.
            AddChild(new Dimension(), instance);
            instance.PivotPoint.Position = relativeTransforms.Position;
            instance.PivotPoint.Orientation = relativeTransforms.Orientation;
            // Taken after the instance is placed; these are the values later grown instances are
            // reset to.
            InitInstanceTransforms = new Transforms(instance.Position, instance.Orientation, instance.Scale);
            InitPivotInstanceTransforms = instance.PivotPoint.GetTransforms();
        }

        /// <summary>
        /// 从数据源（rcad）构造笛卡尔集群对象
        /// </summary>
        /// <param name="id">集群 Id</param>
        /// <param name="name">集群名称（显示在 LT 树）</param>
        /// <param name="children">子图元 Ids（反序列化后需要通过 SceneManager 在运行时补充）</param>
        /// <param name="childrenDimensions">子图元维度（逗号分隔）</param>
        /// <param name="dimensions">集群维度，x-列；y-行；z-层</param>
        /// <param name="initInstanceTransforms">初始化实例集群变换</param>
        /// <param name="initPivotInstanceTransforms">初始化实例集群方向</param>
        /// <param name="isLocked">能否被选中</param>
        /// <param name="isVisible">是否可见</param>
        /// <param name="step">间距</param>
        /// <param name="pivot">集群变换轴对象，根据Position.Y判断是否反射翻转</param>
        /// <param name="transforms">集群位置，方向，大小</param>
        /// <param name="userScale">集群用户变换大小</param>
        public LCCartesianCluster(
            int id, string name, int[] children, string childrenDimensions,
            Dimension dimensions, Transforms initInstanceTransforms, Transforms initPivotInstanceTransforms,
            bool isFixed, bool isLocked, bool isVisible,
            Vector3 step, Pivot pivot, Transforms transforms, Vector3 userScale) {
            // Only stores the given values: LogicalTree stays unset, and children are known just
            // by id until Load calls RestoreInstances.
            Id = id;
            Name = name;
            ChildrenIdsForSave = children;
            ChildrenDimensionsForSave = childrenDimensions;
            Dimensions = dimensions;
            InitInstanceTransforms = initInstanceTransforms;
            InitPivotInstanceTransforms = initPivotInstanceTransforms;
            IsFixed = isFixed;
            IsLocked = isLocked;
            IsVisible = isVisible;
            Step = step;
            PivotPoint = pivot;
            Position = transforms.Position;
            Orientation = transforms.Orientation;
            OriginalScale = transforms.Scale;
            UserScale = userScale;
        }

        public override LCSceneObject Clone(LCSceneObject parent, bool calculateScale = true) {
            LCCartesianCluster newCluster = new LCCartesianCluster(LogicalTree);
            BaseClone(parent, newCluster, true);
            LogicalTree.RegisterObject(newCluster, 0);
            newCluster.Dimensions = Dimensions;
            newCluster.Step = Step;

            Dictionary<Dimension, LCSceneObject> newDimensionsMap = new Dictionary<Dimension, LCSceneObject>();
            // Each instance is cloned with the new cluster as parent, registered under the new
            // cluster's Id and stored under the same grid index, so the copy keeps the same layout
            // and Step.
            DimensionsMap.ForEach(a => {
                LCSceneObject newObj = a.Value.Clone(newCluster, true);
                LogicalTree.RegisterObject(newObj, newCluster.Id);
                newDimensionsMap.Add(a.Key, newObj);
            });

            newCluster.SetDimensionsMap(newDimensionsMap);
            return newCluster;
        }

        /// <summary>
        /// 重新计算每个实例的间距，模型固定状态
        /// <para/>在集群中心点固定的情况下，改变列间距、行间距或层间距。超过模型大小没有变化
        /// <para/>centerInGlobal和newSize的最小单位必须是 10毫米 ，间距step不影响实例的维度和原始大小
        /// </summary>
        /// <param name="centerInGlobal">集群中心点，已根据结构缩放后的大小</param>
        /// <param name="newSize">集群新大小，不能改变集群位置和旋转，并已根据结构缩放后的大小</param>
        public override void RecalculateInstances(Vector3 newSize, Vector3 centerInGlobal) {
            lock (_lockObjectForRecalculate) {
                Vector3 oldSize = GetSize();
                // An unchanged size, such as a move of the bounds without a resize, alters
                // nothing.
                if (oldSize == newSize) {
                    return;
                }
                // Both centres are taken into the cluster's local frame so that per-axis
                // differences can be divided by Step.
                Vector3 centerInLocal = TransformHelper.GetLocalPosition(centerInGlobal, GetTransforms());
                Vector3 pivotCenterInLocal = TransformHelper.GetLocalPosition(GetSelectionTransforms().Position, GetTransforms());
                Vector3 max = centerInLocal + newSize / 2;
                Vector3 min = centerInLocal - newSize / 2;
                Range<Dimension> range = GetRangeOfDimensions();
                Vector3 pivotMax = pivotCenterInLocal + oldSize / 2;
                Vector3 pivotMin = pivotCenterInLocal - oldSize / 2;
                // Whole steps by which the high side moved outward; the int cast truncates toward
                // zero, so a move shorter than one Step changes nothing. Example: with Step.X 100,
                // max.X lying 250 beyond pivotMax.X gives 2 new columns, and a shrink of 150 gives
                // -1.
                Dimension startChange = new Dimension((int)((max.X - pivotMax.X) / Step.X),
                                                      (int)((max.Y - pivotMax.Y) / Step.Y),
                                                      (int)((max.Z - pivotMax.Z) / Step.Z));

                // Same count for the low side, signed so that moving min outward is positive.
                Dimension endChange = new Dimension((int)((pivotMin.X - min.X) / Step.X),
                                                    (int)((pivotMin.Y - min.Y) / Step.Y),
                                                    (int)((pivotMin.Z - min.Z) / Step.Z));
                // A resize smaller than one Step on every side leaves the instances as they are.
                if (((List<int>)startChange).All(a => {
                    return a == 0;
                }) && ((List<int>)endChange).All(a => {
                    return a == 0;
                })
                    ) {
                    return;
                }
                // Low-side growth is passed as the start change and high-side growth as the end
                // change, matching the parameter order of OnChangeDimensions. The range still
                // describes the grid before the change.
                OnChangeDimensions(range, endChange, startChange);
            }
        }

        /// <summary>
        /// 设置集群维度（排列行数列数层数）
        /// </summary>
        /// <param name="newValue">集群维度（排列行数列数层数）</param>
        public override void SetDimensions(Vector3 newValue) {
            // Per-axis difference between the requested and current counts; for example, going
            // from 3x2x1 to 5x2x1 gives (2,0,0).
            Dimension diff = (Dimension)newValue - Dimensions;
            if (diff.X == 0 && diff.Y == 0 && diff.Z == 0) {
                return;
            }
            // Increases are clamped to the instance limit, and decreases pass through unchanged.
            diff = CheckDimensionOnMaximum(diff);
            // All growth and shrinking happens at the high-index end, so existing instances keep
            // their indices and no key shift is needed.
            OnChangeDimensions(GetRangeOfDimensions(), new Dimension(), diff);
        }

        /// <summary>
        /// 更改实例间距，决定整体集群的选择轮廓盒大小
        /// <para/>在集群中心点固定的情况下，改变列间距、行间距或层间距。实例大小未变
        /// <para/>centerInGlobal和newSize的最小单位必须是 10毫米 ，间距step不影响实例的维度和原始大小
        /// </summary>
        /// <param name="newSize">集群新边界大小</param>
        /// <param name="centerInGlobal">集群中心位置</param>
        public override void SetStep(Vector3 newSize, Vector3 centerInGlobal) {
            // Sizes and centres are compared in the cluster's local frame, as in
            // RecalculateInstances.
            Vector3 centerInLocal = TransformHelper.GetLocalPosition(centerInGlobal, GetTransforms());
            Vector3 pivotCenterInLocal = TransformHelper.GetLocalPosition(GetSelectionTransforms().Position, GetTransforms());
            Vector3 min = centerInLocal - newSize / 2;
            Vector3 pivotMin = pivotCenterInLocal - GetSize() / 2;

            Vector3 sizeOfInstance = GetSizeOfInstance();
            // Spacing is solved from the GetSize formula, size = instance size + Step*(N-1).
            // Example: 3 columns of a 200-wide instance stretched to 1000 give a Step.X of 400. An
            // axis with one instance keeps its Step because it has no gap to spread.
            Vector3 newStep = new Vector3(Dimensions.X == 1 ? Step.X : (newSize.X - sizeOfInstance.X) / (Dimensions.X - 1),
                                          Dimensions.Y == 1 ? Step.Y : (newSize.Y - sizeOfInstance.Y) / (Dimensions.Y - 1),
                                          Dimensions.Z == 1 ? Step.Z : (newSize.Z - sizeOfInstance.Z) / (Dimensions.Z - 1));
            // Target transforms per object are built from the new and old spacing.
            Dictionary<LCSceneObject, Transforms> instancesTransforms = GetInstanceTransform(newStep, Step);
            // The local shift of the low corner is rotated into world space by
            // OrientationWithPivot, and the pivot moves by its negative, so the cluster's low
            // corner lands on min.
            Vector3 diffOfPivot = Vector3.Transform(pivotMin - min, Matrix4x4.CreateFromQuaternion(OrientationWithPivot));
            Vector3 newPivotPosition = PivotPoint.Position - diffOfPivot;
            // The cluster itself joins the dictionary with its new pivot, so one history command
            // applies the step and every position together.
            instancesTransforms.Add(this, new Transforms(newPivotPosition, PivotPoint.Orientation, Vector3.One));
            HistoryCommandBuilder.Current.ClusterChangeStep(this, newStep, instancesTransforms);
        }

        public override Vector3 GetSize() {
            // Example: an instance width of 200, Step.X of 400 and 3 columns give 200 + 400*2 =
            // 1000. With one instance the size equals the instance size, whatever Step is.
            Vector3 originalSize = GetSizeOfInstance();
            return new Vector3(originalSize.X + Step.X * (Dimensions.X - 1), originalSize.Y + Step.Y * (Dimensions.Y - 1), originalSize.Z + Step.Z * (Dimensions.Z - 1));
        }

        /// <summary>
        /// 从序列化中读取数据并生成对象
        /// </summary>
        /// <param name="primitives">需要加载的反序列化对象</param>
        /// <param name="indexInPrimitives">对象在list中的索引</param>
        /// <param name="projectFolderPath">工程所在的根目录</param>
        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath) {
            // Base fields are read first, and RestoreInstances then rebuilds the instances from
            // primitives.
            base.Load(primitives, indexInPrimitives, projectFolderPath);
            RestoreInstances(primitives);
        }

        /// <summary>
        /// 在移除实例的时候，使得实际移除的范围大于等于给定的范围
        /// <para/>例如，要移除
        /// [[1,0,0],[2,0,0],[1,1,0],[2,1,0]]四个点四个对象，实际只会移除这四个点对象
        /// [[0,0,0],[1,0,0],[2,0,0],[3,0,0],
        /// [0,1,0],[1,1,0],[2,1,0],[3,1,0]]八个对象
        /// </summary>
        /// <param name="range">要移除的实例范围</param>
        /// <param name="startDim">增加的实例起始坐标(正数向增加方向，负数向减小方向)，最小单位，而不是范围对象本身</param>
        /// <param name="endDim">增加的实例终点坐标(该坐标+1为真实坐标，正数向增加方向，负数向减小方向)，最小单位，而不是范围对象本身</param>
        protected List<LCSceneObject> GetRemovingInstances(Range<Dimension> range, Dimension startDim, Dimension endDim) {
            List<int> starts = (List<int>)startDim;
            List<int> ends = (List<int>)endDim;
            // Only negative entries mean removal; when every entry is zero or positive, nothing is
            // removed.
            if (starts.All(a => { return a >= 0; }) && ends.All(a => { return a >= 0; })) {
                return new List<LCSceneObject>();
            }
            // Only one axis is trimmed per call: the first negative entry of startDim, or else the
            // first negative entry of endDim.
            int xyz = starts.Any(a => { return a < 0; }) ? starts.FindIndex(a => { return a < 0; }) : ends.FindIndex(a => { return a < 0; });
            // A negative start raises the low bound and a negative end lowers the high bound.
            // Example: for columns 0..4, startDim.X -2 keeps 2..4 and removes 0 and 1, while
            // endDim.X -2 keeps 0..2 and removes 3 and 4.
            List<int> from = (List<int>)(range.From - startDim);
            List<int> to = (List<int>)(range.To + endDim);
            // Every instance whose index on that axis falls outside the kept bounds is selected,
            // whatever its other two indices are.
            List<Dimension> dimensions = DimensionsMap.Select(pair => { return (List<int>)pair.Key; }).
                Where(dim => { return dim[xyz] < from[xyz] || dim[xyz] > to[xyz]; }).
                Select(dim => { return (Dimension)dim; }).Distinct().ToList();
            List<LCSceneObject> removingInstances = new List<LCSceneObject>();
            foreach (var dimension in dimensions) {
                // RemoveChild takes the instance out of DimensionsMap right away, and a null
                // result is skipped.
                LCSceneObject obj = RemoveChild(dimension);
                if (obj != null) {
                    removingInstances.Add(obj);
                }
            }
            return removingInstances;
        }

        /// <summary>
        /// 获取增加的实例和其变换属性
        /// </summary>
        /// <param name="range">范围内的的实例位置以外是增加项</param>
        /// <param name="addToStart">从起始点增加，正数为增加方向，负数为减少方向</param>
        /// <param name="addToEnd">从终点增加，正数为增加方向，负数为减少方向</param>
        /// <param name="firstInstance">原始实例</param>
        protected List<LCSceneObject> GetAddingInstances(Range<Dimension> range, Dimension addToStart, Dimension addToEnd, LCSceneObject firstInstance) {
            // Counts are clamped against the instance limit first, using DimensionsMap as it
            // stands after any removals.
            ReduceCountOfAddedInstance(range, ref addToStart, ref addToEnd);
            if (((List<int>)addToStart).All(a => { return a <= 0; }) && ((List<int>)addToEnd).All(a => { return a <= 0; })) {
                return new List<LCSceneObject>();
            }
            IEnumerable<Dimension> dimensions = GetAddingDimensions(range, addToStart, addToEnd).Distinct();
            // One parentless template is cloned from the first instance and reset to the stored
            // initial transforms with a user scale of one. New instances therefore do not carry
            // that instance's later edits.
            LCSceneObject newInstance = firstInstance.Clone(null, true);
            if (InitInstanceTransforms is not null) {
                newInstance.Position = InitInstanceTransforms.Position;
                newInstance.Orientation = InitInstanceTransforms.Orientation;
                newInstance.OriginalScale = InitInstanceTransforms.Scale;
            };
            if (InitPivotInstanceTransforms is not null) {
                newInstance.PivotPoint.Orientation = InitPivotInstanceTransforms.Orientation;
            }
            newInstance.UserScale = Vector3.One;
            List<LCSceneObject> addingInstances = new List<LCSceneObject>();
            foreach (var dimension in dimensions) {
                // Each clone gets this cluster as parent, has its children locked as in
                // GetClusterInstance, is registered under the cluster's Id and is placed by
                // AddChild. Low-side indices are negative at this point and are shifted later in
                // OnChangeDimensions.
                LCSceneObject obj = newInstance.Clone(this, true);
                foreach (var item in obj.GetAllChildren<LCSceneObject>()) {
                    item.IsLocked = true;
                    item.IsLockFeatureEnabled = false;
                }
                LogicalTree.RegisterObject(obj, Id);
                AddChild(dimension, obj);
                addingInstances.Add(obj);
            }
            return addingInstances;
        }

        /// <summary>
        /// 根据对象类型，返回有效的替换实例
        /// </summary>
        /// <param name="sceneEntity">集群已有实例，用于创建集群</param>
        /// <returns>返回有效的替换实例对象</returns>
        private LCSceneEntity GetClusterInstance(LCSceneEntity sceneEntity) {
            // The cluster holds a copy, not the passed entity. The copy is marked fixed, and every
            // child is locked with the lock feature disabled.
            LCSceneEntity obj = sceneEntity.Clone(null, true) as LCSceneEntity;
            obj.IsFixed = true;
            foreach (var item in obj.GetAllChildren<LCSceneObject>()) {
                item.IsLocked = true;
                item.IsLockFeatureEnabled = false;
            }
            LogicalTree.RegisterObject(obj, Id);
            obj.Parent = this;
            return obj;
        }

        /// <summary>
        /// 根据集群对象允许的最大实例数返回实际可生成范围
        /// </summary>
        /// <param name="diffDimension">扩大的维度（各个方向的变化值）</param>
        private Dimension CheckDimensionOnMaximum(Dimension diffDimension) {
            // Free slots left under MaxCountOfInstance. Each positive axis is checked on its own
            // against this same free count: adding x columns costs x times the current rows times
            // layers. Example: a limit of 100 and a 4x5x1 grid leave 80 free, so asking for 20
            // more columns needs 100 and x drops to 16, which needs exactly 80.
            int freeInstanceCount = MaxCountOfInstance - (Dimensions.X * Dimensions.Y * Dimensions.Z);
            int x = diffDimension.X;
            if (x > 0) {
                int countOfX = x * Dimensions.Y * Dimensions.Z;
                if (countOfX > freeInstanceCount) {
                    while (countOfX > freeInstanceCount) {
                        x--;
                        countOfX = x * Dimensions.Y * Dimensions.Z;
                    }
                }
            }
            int y = diffDimension.Y;
            if (y > 0) {
                int countOfY = y * Dimensions.X * Dimensions.Z;
                if (countOfY > freeInstanceCount) {
                    while (countOfY > freeInstanceCount) {
                        y--;
                        countOfY = y * Dimensions.X * Dimensions.Z;
                    }
                }
            }
            int z = diffDimension.Z;
            if (z > 0) {
                int countOfZ = z * Dimensions.X * Dimensions.Y;
                while (countOfZ > freeInstanceCount) {
                    z--;
                    countOfZ = z * Dimensions.X * Dimensions.Y;
                }
            }
            // Zero and negative entries are returned unchanged.
            return new Dimension(x, y, z);
        }

        /// <summary>
        /// 要移除的对象和要增加的都必须处在同一个方向上
        /// </summary>
        private void OnChangeDimensions(Range<Dimension> range, Dimension startChange, Dimension endChange) {
            lock (_lockObjectForHistory) {
                // Snapshot of the map before any change. It supplies the old state for the history
                // command and the template instance, and it restores the map if removal empties
                // it.
                Dictionary<Dimension, LCSceneObject> oldDimensionsMap = DimensionsMap.ToDictionary(pair => { return pair.Key; },
                    pair => { return pair.Value; });
                // Removal runs first and already changes DimensionsMap, so the addition limits
                // below count only the instances that remain.
                List<LCSceneObject> removedInstances = GetRemovingInstances(range, startChange, endChange);
                List<LCSceneObject> addedInstances = GetAddingInstances(range, startChange, endChange,
                    oldDimensionsMap.First().Value);

                // A change that would leave no instance is undone by restoring the snapshot, and
                // nothing is recorded.
                if (DimensionsMap.Count == 0) {
                    DimensionsMap = oldDimensionsMap;
                    return;
                }
                if (!addedInstances.Any() && !removedInstances.Any()) {
                    return;
                }
                // Growth on the low side creates negative indices. Shifting every key by the
                // amount actually applied at the start brings the lowest index back to 0. For
                // example, adding 2 columns at the start turns column -2 into 0 and the old column
                // 0 into 2. The pivot then moves by minus that shift times Step, so the instances
                // keep their place in the world.
                Dimension startShift = new Dimension(-DimensionsMap.Keys.Min(k => k.X),
                                                     -DimensionsMap.Keys.Min(k => k.Y),
                                                     -DimensionsMap.Keys.Min(k => k.Z));
                if (((List<int>)startShift).Any(a => { return a != 0; })) {
                    DimensionsMap = DimensionsMap.ToDictionary(h => { return h.Key + startShift; },
                    h => { return h.Value; });
                    // The pivot move goes through HistoryCommandBuilder like the other changes,
                    // before the object replacement and the dimension change are recorded.
                    HistoryCommandBuilder.Current.MovePivotPoint(GetOffsetTransforms((Vector3)(new Dimension() - startShift) * Step));
                }
                HistoryCommandBuilder.Current.ReplaceObjectsInCluster(this, removedInstances, addedInstances);
                // A dictionary separate from the live DimensionsMap is passed as the new state,
                // alongside the snapshot as the old one.
                Dictionary<Dimension, LCSceneObject> newDimensionsMap = DimensionsMap.ToDictionary(pair => {
                    return pair.Key;
                }, pair => {
                    return pair.Value;
                });
                HistoryCommandBuilder.Current.ChangeDimension(this, oldDimensionsMap, newDimensionsMap);
            }
        }

        /// <summary>
        /// 获取当前集群维度范围，并转换为区间范围
        /// </summary>
        /// <returns>返回一个当前集群的维度范围</returns>
        private Range<Dimension> GetRangeOfDimensions() {
            // Inclusive index bounds of the current grid; for example, Dimensions 3x2x1 give
            // (0,0,0) to (2,1,0). This assumes keys start at 0, which the shift in
            // OnChangeDimensions keeps.
            return new Range<Dimension>(new Dimension(), Dimensions - (Dimension)Vector3.One);
        }

        /// <summary>
        /// 增加实例，必须是可生成对象
        /// </summary>
        /// <param name="pos">生成对象的维度位置</param>
        /// <param name="obj">实际生成的对象</param>
        private void AddChild(Dimension pos, LCSceneObject obj) {
            // Example: index (2,1,0) with Step (400,300,100) puts the pivot at (800,300,0).
            obj.PivotPoint.Position = (Vector3)pos * Step;
            obj.Name = obj.Name;
            obj.Dimension = pos;
            // Assigning through the indexer replaces any instance already stored at that index.
            DimensionsMap[pos] = obj;
        }

        /// <summary>
        /// 获取集群维度范围以外的增加维度对象
        /// </summary>
        /// <param name="range">集群当前的维度范围</param>
        /// <param name="addToStart">从起始点增加，正数为增加方向，负数为减少方向</param>
        /// <param name="addToEnd">从终点增加，正数为增加方向，负数为减少方向</param>
        /// <returns>维度范围以外的增加维度</returns>
        private List<Dimension> GetAddingDimensions(Range<Dimension> range, Dimension addToStart, Dimension addToEnd) {
            List<Dimension> dimensions = new List<Dimension>();
            List<int> mStart = (List<int>)addToStart;
            for (int i = 0; i < mStart.Count; i++) {
                // For each axis grown at the start, a block covers the n indices just below
                // range.From on that axis and the full current range on the other two. Example:
                // columns 0..4, rows 0..1 and a start X of 2 give columns -2 and -1 in both rows.
                if (mStart[i] >= 1) {
                    List<int> from = (List<int>)range.From;
                    List<int> to = (List<int>)range.To;
                    to[i] = from[i] - 1;
                    from[i] -= mStart[i];
                    dimensions.AddRange(GenDimension((Dimension)from, (Dimension)to));
                }
            }
            List<int> mEnd = (List<int>)addToEnd;
            for (int i = 0; i < mEnd.Count; i++) {
                // Same at the high side, from To+1 up to To+n. Example: columns 0..4 with an end X
                // of 2 give columns 5 and 6.
                if (mEnd[i] >= 1) {
                    List<int> from = (List<int>)range.From;
                    List<int> to = (List<int>)range.To;
                    from[i] = to[i] + 1;
                    to[i] += mEnd[i];
                    dimensions.AddRange(GenDimension((Dimension)from, (Dimension)to));
                }
            }
            return dimensions;
        }

        /// <summary>
        /// 生成两个维度坐标范围内的所有坐标对象，并不是获取集群对象
        /// <para/>例如，A点坐标：[2,3,4]，B[3,4,5]，则函数输出
        /// [[2,3,4],[2,3,5],[2,4,4],[2,4,5],[3,3,4],[3,3,5],[3,4,4],[3,4,5]]
        /// </summary>
        /// <param name="start">起点坐标（列，行，层）</param>
        /// <param name="finish">终点坐标（列，行，层）</param>
        private List<Dimension> GenDimension(Dimension start, Dimension finish) {
            List<Dimension> dimensions = new List<Dimension>();
            // Bounds are inclusive; if start exceeds finish on any axis, the result is empty.
            for (int xCount = start.X; xCount <= finish.X; xCount++) {
                for (int yCount = start.Y; yCount <= finish.Y; yCount++) {
                    for (int zCount = start.Z; zCount <= finish.Z; zCount++) {
                        dimensions.Add(new Dimension(xCount, yCount, zCount));
                    }
                }
            }
            return dimensions;
        }

        /// <summary>
        /// 根据最大容量数减少增加的实例数
        /// </summary>
        /// <param name="range">集群的范围，当前已经生成的实例</param>
        /// <param name="addToStart">起点要增加的实例数，正数在增加，负数在减小，0不增不减</param>
        /// <param name="addToEnd">终点要增加的实例数，正数在增加，负数在减小，0不增不减</param>
        private void ReduceCountOfAddedInstance(Range<Dimension> range, ref Dimension addToStart, ref Dimension addToEnd) {
            // A full cluster adds nothing.
            if (DimensionsMap.Count >= MaxCountOfInstance) {
                addToStart = new Dimension();
                addToEnd = new Dimension();
                return;
            }
            List<int> aStart = (List<int>)addToStart;
            List<int> aEnd = (List<int>)addToEnd;
            // Only one axis is limited: the first positive start entry, or else the first positive
            // end entry. With none, nothing is added.
            int xyz = aStart.Any(a => { return a > 0; }) ? aStart.FindIndex(a => { return a > 0; }) : aEnd.FindIndex(a => { return a > 0; });
            if (xyz < 0) {
                addToStart = new Dimension();
                addToEnd = new Dimension();
                return;
            }
            // Instances in one slice across that axis: the grid's cell count divided by its length
            // on that axis. Example: a 4x5x2 range grown along X gives 40/4 = 10 per column.
            int countOfBounce = (range.To.X - range.From.X + 1) *
                                (range.To.Y - range.From.Y + 1) *
                                (range.To.Z - range.From.Z + 1) /
                                (((List<int>)range.To)[xyz] - ((List<int>)range.From)[xyz] + 1);
            // If not even one more slice fits, the whole addition is dropped.
            if (DimensionsMap.Count + countOfBounce > MaxCountOfInstance) {
                addToStart = new Dimension();
                addToEnd = new Dimension();
                return;
            }
            // Start and end are cut by one in turn until the total fits. Example: a limit of 100,
            // 40 instances, a slice of 10, start 3 and end 4 need 110; cutting start to 2 gives
            // 100, which fits.
            while (DimensionsMap.Count + countOfBounce * (aStart[xyz] + aEnd[xyz]) > MaxCountOfInstance) {
                aStart = ReduceDimension(aStart, xyz);
                if (DimensionsMap.Count + countOfBounce * (aStart[xyz] + aEnd[xyz]) <= MaxCountOfInstance) {
                    break;
                }
                aEnd = ReduceDimension(aEnd, xyz);
            }
            addToStart = (Dimension)aStart;
            addToEnd = (Dimension)aEnd;
        }

        /// <summary>
        /// 列表中的某个数字-1
        /// </summary>
        /// <param name="dimension">要减一的列表</param>
        /// <param name="indexXYZ">序号</param>
        /// <returns>返回减一的列表</returns>
        private List<int> ReduceDimension(List<int> dimension, int indexXYZ) {
            // A count already at zero or below is left as it is.
            if (dimension[indexXYZ] > 0) {
                dimension[indexXYZ] -= 1;
            }
            return dimension;
        }
    }
}
