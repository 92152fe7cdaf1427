/*
 * Lays out copies of one scene object along an elliptical arc and keeps their placement, undo
 * history and change events in step with the ellipse's two semi-axes, start angle and sweep angle.
 * The copies are held in DimensionsMap, keyed by Dimension(i, 0, 0). GetInstanceTransform spaces
 * them at equal arc length along the ellipse and gives each one a position and a rotation, and
 * those results go to the history builder as pivot moves. The public setters notify
 * HistoryCommandBuilder before they change a field, then recompute the layout, then raise the
 * matching events. Recalculate reuses the ellipse points from the previous layout (_points), so
 * instances that were moved off the curve keep the same offset.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;

namespace AlbeDor.Model.Entities.Nondrawable.Cluster
{
    public class LCRadialCluster : LCBaseCluster
    {
        /// <summary>
        /// Half-sizes of the ellipse: SemiAxis1 runs along local X and SemiAxis2 along local Y, as
        /// GetSize shows.
        /// </summary>
        private double _semiAxis1;
        private double _semiAxis2;

        /// <summary>
        /// Lower bound applied by the property setters and SetNewSemiAxes, so a requested 0 or a
        /// negative value becomes 0.001.
        /// </summary>
        private const double MinSemiAxis = 0.001;
        /// <summary>
        /// Angles are stored in degrees and converted with LCMath.ToRadians wherever the layout is
        /// computed.
        /// </summary>
        private float _startAngle;
        private float _sweepAngle;

        /// <summary>
        /// Ellipse points from the last GetInstanceTransform run, one per placed instance, in
        /// DimensionsMap order; Recalculate copies them before they are overwritten.
        /// </summary>
        private Vector2[] _points;

        /// <summary>
        /// Orientation of the source object's pivot relative to the cluster pivot, captured in
        /// Init; GetRotation composes each in-plane rotation with it, so instances keep the
        /// source's tilt.
        /// </summary>
        [SaveLoad]
        private Quaternion _initInstanceOrientation = Quaternion.Identity;

        /// <summary>
        /// Seeds DimensionsMap with a single entry: a new LCSceneEntity under a default Dimension
        /// key.
        /// </summary>
        public LCRadialCluster() : base()
        {
            DimensionsMap.Add(new Dimension(),new LCSceneEntity());
        }
        /// <summary>
        /// Adds no default entry, so Clone fills the map itself after BaseClone.
        /// </summary>
        public LCRadialCluster(ISceneManager logicalTree) : base()
        {
            LogicalTree = logicalTree;
        }
        /// <summary>
        /// Assigns through the property setters, so the semi-axes are clamped and the change events
        /// can fire; the angles are stored without the range check that SetStartAndSweepAngles
        /// applies.
        /// </summary>
        public LCRadialCluster(int id, string name, int[] children, string childrenDimensions, Dimension dimensions, double semiAxis1, double semiAxis2, float startAngle, float sweepAngle,
            bool isFixed, bool isLocked, bool isVisible, Pivot pivot, Transforms transforms, Vector3 userScale)
        {
            Id = id;
            Name = name;
            ChildrenIdsForSave = children;
            ChildrenDimensionsForSave = childrenDimensions;
            Dimensions = dimensions;
            IsFixed = isFixed;
            IsLocked = isLocked;
            IsVisible = isVisible;
            PivotPoint = pivot;
            Position = transforms.Position;
            Orientation = transforms.Orientation;
            OriginalScale = transforms.Scale;
            UserScale = userScale;
            SemiAxis1 = semiAxis1;
            SemiAxis2 = semiAxis2;
            StartAngle = startAngle;
            SweepAngle = sweepAngle;
        }

        #region SemiAxis
        [SaveLoad]
        public double SemiAxis1
        {
            get { return _semiAxis1; }
            internal set
            {
                // Changes under 1e-6 are ignored and raise no event; the comparison uses the value
                // before clamping, so setting 0.0005 when the field already holds 0.001 rewrites
                // 0.001 and still raises the event.
                if (Math.Abs(_semiAxis1 - value) < 0.000001f) { return; }

                _semiAxis1 = value < MinSemiAxis ? MinSemiAxis : value;
                SemiAxis1Changed?.Invoke(this, EventArgs.Empty);
            }
        }
        [SaveLoad]
        public double SemiAxis2
        {
            get { return _semiAxis2; }
            internal set
            {
                if (Math.Abs(_semiAxis2 - value) < 0.000001f) { return; }

                _semiAxis2 = value < MinSemiAxis ? MinSemiAxis : value;
                SemiAxis2Changed?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Order matters: the history builder is notified, then the fields are written, then the
        /// layout is recomputed from the new axes, then the pivot moves are recorded, and only
        /// after that are the events raised. SetStep calls this.
        /// </summary>
        public void SetSemiAxes(double semiAxis1, double semiAxis2)
        {
            ChangeSemiAxes(semiAxis1, semiAxis2);

            Dictionary<LCSceneObject, Transforms> prepareTranslate = GetInstanceTransform();
            CreateCommandMovePivotPoint(prepareTranslate);
            SemiAxisInvoke();
        }
        /// <summary>
        /// Same sequence as SetSemiAxes, except that Recalculate is used instead of a fresh layout,
        /// so instances that were moved or turned by hand keep their offsets.
        /// </summary>
        private void SetSemiAxesChange(double semiAxis1, double semiAxis2)
        {
            ChangeSemiAxes(semiAxis1, semiAxis2);

            Dictionary<LCSceneObject, Transforms> prepareTranslate = Recalculate();
            CreateCommandMovePivotPoint(prepareTranslate);
            SemiAxisInvoke();
        }
        #endregion
        #region StartAngle and SweepAngle
        [SaveLoad]
        public float StartAngle
        {
            get { return _startAngle; }
            internal set
            {
                // No range check here; only SetStartAndSweepAngles enforces limits.
                if (Math.Abs(_startAngle - value) < 0.000001f) { return; }

                _startAngle = value;
                StartAngleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        [SaveLoad]
        public float SweepAngle
        {
            get { return _sweepAngle; }
            internal set
            {
                if (Math.Abs(_sweepAngle - value) < 0.000001f) { return; }

                _sweepAngle = value;
                SweepAngleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public void SetStartAndSweepAngles(float startAngle, float sweepAngle)
        {
            // Accepts only a sweep in (0, 360] and a start of 0 or more, with no upper bound on
            // the start; for example, a sweep of 0 or 400 makes the call return without changing
            // anything.
            if (sweepAngle <= 0 || startAngle < 0 || sweepAngle > 360) { return; }

            // The fields are written directly, so the 1e-6 equality check in the setters is
            // bypassed and both events fire even when the values do not change.
            HistoryCommandBuilder.Current.OnClusterStartAngleChanged(this, startAngle);
            _startAngle = startAngle;
            HistoryCommandBuilder.Current.OnClusterSweepAngleChanged(this, sweepAngle);
            _sweepAngle = sweepAngle;

            // The layout is computed only after both angles are stored, so the spacing uses the
            // new start and sweep together.
            Dictionary<LCSceneObject, Transforms> prepareTranslate = GetInstanceTransform();
            CreateCommandMovePivotPoint(prepareTranslate);
            StartAngleChanged?.Invoke(this, EventArgs.Empty);
            SweepAngleChanged?.Invoke(this, EventArgs.Empty);

        }
        #endregion
        #region Events 
        public event EventHandler SemiAxis1Changed;
        public event EventHandler SemiAxis2Changed;
        public event EventHandler StartAngleChanged;
        public event EventHandler SweepAngleChanged;
        #endregion
        #region Override
        /// <summary>
        /// Builds the copy with the logical-tree constructor, so it has no default entry. The copy
        /// is registered with parent id 0, and then every instance is cloned under it and
        /// registered with the copy's id, keeping the same Dimension keys.
        /// </summary>
        public override LCSceneObject Clone(LCSceneObject parent, bool calculateScale = true)
        {
            LCRadialCluster newCluster = new LCRadialCluster(LogicalTree);
            BaseClone(parent, newCluster);
            LogicalTree.RegisterObject(newCluster, 0);
            newCluster.Dimensions = Dimensions;
            newCluster.Step = Step;
            newCluster.SemiAxis1 = SemiAxis1;
            newCluster.SemiAxis2 = SemiAxis2;
            newCluster.StartAngle = StartAngle;
            newCluster.SweepAngle = SweepAngle;
            // Copied so that rotations computed for the copy start from the same base orientation.
            newCluster._initInstanceOrientation = _initInstanceOrientation;

            Dictionary<Dimension, LCSceneObject> newDimensionsMap = new Dictionary<Dimension, LCSceneObject>();
            DimensionsMap.ForEach(a =>
            {
                LCSceneObject newSceneObject = a.Value.Clone(newCluster);
                LogicalTree.RegisterObject(newSceneObject, newCluster.Id);
                newDimensionsMap.Add(a.Key, newSceneObject);
            });

            newCluster.SetDimensionsMap(newDimensionsMap);

            return newCluster;
        }

        /// <summary>
        /// Only the X component of the difference adds or removes instances. A difference whose
        /// Count exceeds MaxCountOfInstance is rejected before anything changes.
        /// </summary>
        public override void SetDimensions(Vector3 newValue)
        {
            // For example, 10 instances resized to 13 give diff.X = 3, so three clones are added.
            Dimension diff = (Dimension)newValue - Dimensions;
            if (diff.Count > MaxCountOfInstance)
                return;

            List<LCSceneObject> removedObjects = new List<LCSceneObject>();
            List<LCSceneObject> newObjects = new List<LCSceneObject>();
            // Snapshot taken before any edit, so ChangeDimension receives both the old map and the
            // new one.
            Dictionary<Dimension, LCSceneObject> currentMap = DimensionsMap.ToDictionary(pair => pair.Key, pair => pair.Value);

            if (diff.X > 0)
            {
                for (int i = 0; i < diff.X; i++)
                {
                    // Each new instance is cloned from the first map entry, and GetCountOfInstance
                    // supplies its key at the moment it is added.
                    LCSceneObject sceneObject = DimensionsMap.FirstOrDefault().Value.Clone(this);
                    foreach (LCSceneObject item in sceneObject.GetAllChildren<LCSceneObject>())
                    {
                        // New instances are locked and cannot be unlocked, the same as the
                        // instances made by Init.
                        item.IsLocked = true;
                        item.IsLockFeatureEnabled = false;
                    }

                    LogicalTree.RegisterObject(sceneObject, Id);
                    DimensionsMap.Add(new Dimension(GetCountOfInstance, 0, 0), sceneObject);
                    newObjects.Add(sceneObject);
                }
            }
            else if (diff.X < 0)
            {
                for (int i = 0; i < Math.Abs(diff.X); i++)
                {
                    // Removal takes whichever entry LastOrDefault yields, one at a time, and
                    // records it for the replace command.
                    var last = DimensionsMap.LastOrDefault();
                    DimensionsMap.Remove(last.Key);
                    removedObjects.Add(last.Value);
                }
            }

            // When nothing was added or removed, no history container is opened.
            if (!removedObjects.Any() && !newObjects.Any()) return;

            // The replace, the pivot moves and the dimension change are grouped into one undoable
            // step under the Cmd_ChangeClusterDimension label.
            HistoryCommandBuilder.Current.OpenContainer();
            HistoryCommandBuilder.Current.ReplaceObjectsInCluster(this, removedObjects, newObjects);
            // The layout is computed on the updated map, so the spacing reflects the new instance
            // count.
            Dictionary<LCSceneObject, Transforms> prepareTranslate = GetInstanceTransform();
            CreateCommandMovePivotPoint(prepareTranslate);

            Dictionary<Dimension, LCSceneObject> newMap = DimensionsMap.ToDictionary(pair => pair.Key, pair => pair.Value);
            HistoryCommandBuilder.Current.ChangeDimension(this, currentMap, newMap);
            HistoryCommandBuilder.Current.CloseContainer(Resources.Cmd_ChangeClusterDimension, true, true);
        }
        /// <summary>
        /// Writes the fields directly, so there is no clamping, no history entry and no event, and
        /// it sets a full 0–360 ellipse. It creates instancesCount clones keyed 0 to n-1 but does
        /// not position them; positions come from a later GetInstanceTransform.
        /// </summary>
        public void Init(LCSceneObject sceneObject, Transforms transforms, double semiAxis1, double semiAxis2, int instancesCount = 10)
        {
            _semiAxis1 = semiAxis1;
            _semiAxis2 = semiAxis2;
            _startAngle = 0;
            _sweepAngle = 360;
            Name = sceneObject.Name;
            PivotPoint.Orientation = transforms.Orientation;
            PivotPoint.Position = transforms.Position;
            Dimensions = new Dimension(instancesCount, 1, 1);

            for (int i = 0; i < instancesCount; i++)
            {
                LCSceneObject clone = sceneObject.Clone(this);
                // The source's pivot expressed relative to the cluster's pivot; its orientation
                // becomes the base orientation for every instance.
                Transforms localTransform = TransformHelper.GetLocalTransform(sceneObject.GetPivotGlobalTransforms(), GetPivotGlobalTransforms());
                _initInstanceOrientation = localTransform.Orientation;
                foreach (LCSceneObject item in clone.GetAllChildren<LCSceneObject>())
                {
                    item.IsLocked = true;
                    item.IsLockFeatureEnabled = false;
                }
                clone.IsFixed = true;
                clone.Parent = this;
                Dimension d = new Dimension(i, 0, 0);
                clone.Dimension = d;
                DimensionsMap.Add(d, clone);
            }
        }
        /// <summary>
        /// Opens a history container, records a pivot move to centerInGlobal that keeps the current
        /// pivot orientation, then sets semi-axes equal to half of the X and Y sizes; Z is ignored.
        /// For example, a size of (10, 4, 0) gives semi-axes 5 and 2.
        /// </summary>
        public override void SetStep(Vector3 newSize, Vector3 centerInGlobal)
        {
            HistoryCommandBuilder.Current.OpenContainer();
            Transforms newPivotTransform = new Transforms(centerInGlobal, PivotPoint.Orientation, Vector3.One);
            Transforms clusterTransforms = new Transforms(Vector3.Zero, Orientation, Scale);
            Dictionary<LCSceneObject, Tuple<Transforms, Transforms>> prepareTranslate = new Dictionary<LCSceneObject, Tuple<Transforms, Transforms>>
            {
                { this, new Tuple<Transforms, Transforms>(clusterTransforms, newPivotTransform) }
            };
            HistoryCommandBuilder.Current.TransformObjectAndPivot(prepareTranslate);

            double semiAxis1 = newSize.X / 2;
            double semiAxis2 = newSize.Y / 2;
            SetSemiAxes(semiAxis1, semiAxis2);
        }
        public override void RecalculateInstances(Vector3 newSize, Vector3 centerInGlobal)
        {
            // centerInGlobal is not used; only half of the X and Y sizes are applied, and the
            // hand-made offsets are kept.
            SetSemiAxesChange(newSize.X / 2, newSize.Y / 2);
        }
        public override Dictionary<LCSceneObject, Vector3> GetRegularInstancePosition()
        {
            // Runs a fresh layout, which also replaces _points.
            Dictionary<LCSceneObject, Transforms> transforms = GetInstanceTransform();
            Dictionary<LCSceneObject, Vector3> pos = new Dictionary<LCSceneObject, Vector3>();
            transforms.ForEach(x => pos.Add(x.Key, x.Value.Position));
            return pos;
        }
        public override Dictionary<LCSceneObject, Quaternion> GetRegularInstanceOrientation()
        {
            Dictionary<LCSceneObject, Transforms> transforms = GetInstanceTransform();
            Dictionary<LCSceneObject, Quaternion> pos = new Dictionary<LCSceneObject, Quaternion>();
            transforms.ForEach(x => pos.Add(x.Key, x.Value.Orientation));
            return pos;
        }
        public override Vector3 GetSize()
        {
            return new Vector3((float)SemiAxis1 * 2, (float)SemiAxis2 * 2, 0);
        }
        /// <summary>
        /// Reports no minimum, even though the setters enforce 0.001 on each semi-axis.
        /// </summary>
        public override Vector3 GetMinSize()
        {
            return Vector3.Zero;
        }
        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            base.Load(primitives, indexInPrimitives, projectFolderPath);
            // The instances are rebuilt from the loaded primitives after the base load.
            RestoreInstances(primitives);
        }

        #endregion

        #region Extra functions
        /// <summary>
        /// Places instances at equal arc length. It builds a table of 1000 sub-arcs that maps an
        /// angle to the arc length from the start, then walks the table to find the angle where
        /// each target length counter × step falls, and puts the instance at that ellipse point.
        /// The result maps each instance to a position in the XY plane, a rotation and a unit
        /// scale.
        /// </summary>
        private Dictionary<LCSceneObject, Transforms> GetInstanceTransform()
        {
            _points = new Vector2[DimensionsMap.Count];

            Dictionary<LCSceneObject, Transforms> res = new Dictionary<LCSceneObject, Transforms>();
            int num = GetCountOfInstance;

            float radStart = LCMath.ToRadians(StartAngle);
            float radSweep = LCMath.ToRadians(SweepAngle);
            float radEnd = LCMath.ToRadians(StartAngle + SweepAngle);
            float totalArcLength = (float)LCMath.GetEllipseArcLength(SemiAxis1, SemiAxis2, radStart, radSweep);
            // A zero sweep returns an empty result, and CreateCommandMovePivotPoint then records
            // nothing.
            if (Math.Abs(SweepAngle) < 0.000001f) { return res; }

            // A full ellipse divides by num because the first and last positions would coincide; a
            // partial arc divides by num - 1 so that the instances land on both endpoints. For
            // example, 10 instances on a 180° arc of length L are spaced L/9 apart.
            float arclengthStep = Math.Abs(SweepAngle - 360) < 0.000001f ? totalArcLength / num : totalArcLength / (num - 1);

            int arcLengthPartCount = 1000;
            // Key is an angle in radians; value is the arc length from radStart up to that angle.
            Dictionary<float, float> map = new Dictionary<float, float>() { { radStart, 0 } };
            float restArg = radSweep / arcLengthPartCount;
            float angle = radStart;
            float sumLength = 0;
            for (int i = 0; i < arcLengthPartCount; i++)
            {
                float nextAngle = angle + restArg;
                float arcLength = (float)LCMath.GetEllipseArcLength(SemiAxis1, SemiAxis2, angle, restArg);
                // Float accumulation can repeat an angle, and a repeated key would make Add throw,
                // so duplicates are skipped.
                if (!map.ContainsKey(nextAngle))
                    map.Add(nextAngle, arcLength + sumLength);
                angle = nextAngle;
                sumLength += arcLength;
            }
            // Makes sure the exact end angle is in the table; if accumulation already produced
            // that key, the existing entry stays.
            map.TryAdd(radEnd, totalArcLength);

            int counter = 0;
            for (int i = 0; i < map.Count; i++)
            {
                var (angle1, arclength1) = map.ElementAt(i);
                float arg = 0;
                bool isBreak = false;
                // The first table entry always places instance 0 at the start angle.
                if (i == 0)
                {
                    arg = radStart;
                    isBreak = true;
                }
                else if (i == map.Count - 1)
                {
                    isBreak = true;
                    arg = angle1;
                }
                else
                {
                    var (angle2, arclength2) = map.ElementAt(i + 1);
                    float arcLengthInPoint = counter * arclengthStep;
                    // Each middle entry can place at most one instance, the one whose target
                    // length falls in [arclength1, arclength2).
                    if (arcLengthInPoint >= arclength1 && arcLengthInPoint < arclength2)
                    {
                        // Linear interpolation inside a sub-arc. For example, angles 0.1 and 0.2
                        // with lengths 1.0 and 1.5 and a target of 1.2 give 0.1 + 0.2 / 0.5 × 0.1
                        // = 0.14.
                        arg = angle1 + (arcLengthInPoint - arclength1) / (arclength2 - arclength1) * (angle2 - angle1);
                        isBreak = true;
                    }
                }
                if (!isBreak) continue;
                if (counter >= DimensionsMap.Count) break;
                // Instances are matched to positions in DimensionsMap enumeration order.
                LCSceneObject current = DimensionsMap.ElementAt(counter).Value;
                Vector2 position = LCMath.GetEllipsePoint(SemiAxis1, SemiAxis2, arg);
                _points[counter] = position;
                Quaternion rotation = GetRotation(arg, position);

                res.Add(current, new Transforms(new Vector3(position, 0), rotation, Vector3.One));
                counter++;
            }

            return res;
        }

        /// <summary>
        /// Turns an instance about Z according to the direction from the point where the tangent at
        /// the position meets the X axis, at x = a²/x, to the position itself. The four angles that
        /// lie on an axis are handled first; at π/2 and 3π/2, x is 0 and the division would fail.
        /// </summary>
        private Quaternion GetRotation(float angle, Vector2 position)
        {
            int square = LCMath.GetAngleSquareIndex(angle);
            Vector3 axis;
            if (Math.Abs(angle) < 0.000001f) axis = -Vector3.UnitY;
            else if (Math.Abs(angle - Math.PI) < 0.000001f) axis = Vector3.UnitY;
            else if (Math.Abs(angle - Math.PI / 2) < 0.000001f) axis = Vector3.UnitX;
            else if (Math.Abs(angle - Math.PI / 2 * 3) < 0.000001f) axis = -Vector3.UnitX;
            else if (square == 2 || square == 3)
                axis = new Vector3((float)(SemiAxis1 * SemiAxis1 / position.X), 0, 0) - new Vector3(position, 0);
            else
                axis = new Vector3(position, 0) - new Vector3((float)(SemiAxis1 * SemiAxis1 / position.X), 0, 0);

            // Atan2 of the cross-product length and the dot product gives the unsigned angle
            // between the axis and +Y, from 0 to π.
            var a = Vector3.Cross(axis, Vector3.UnitY).Length();
            var b = Vector3.Dot(axis, Vector3.UnitY);
            double angle1 = Math.Atan2(a, b);

            // For the quadrant indices 3 and 4 from GetAngleSquareIndex, and at angle 0, π is
            // added so the full turn is covered; the result is composed with the base orientation.
            if (square == 3 || square == 4 || Math.Abs(angle) < 0.000001f) angle1 += Math.PI;
            return Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)(angle1)) * _initInstanceOrientation;
        }

        private void CreateCommandMovePivotPoint(Dictionary<LCSceneObject, Transforms> prepareTranslate)
        {
            // Skips the history command when the layout produced nothing, for example with a zero
            // sweep.
            if (prepareTranslate.Any())
            {
                HistoryCommandBuilder.Current.MovePivotPoint(prepareTranslate);
            }
        }
        /// <summary>
        /// The history builder is notified before the fields change.
        /// </summary>
        private void ChangeSemiAxes(double semiAxis1, double semiAxis2)
        {
            CreateCommandSemiAxesChange(semiAxis1, semiAxis2);
            SetNewSemiAxes(semiAxis1, semiAxis2);
        }
        private void CreateCommandSemiAxesChange(double semiAxis1, double semiAxis2)
        {
            HistoryCommandBuilder.Current.OnClusterBigSemiAxisChanged(this, semiAxis1);
            HistoryCommandBuilder.Current.OnClusterSmallSemiAxisChanged(this, semiAxis2);
        }
        /// <summary>
        /// Clamps like the property setters but raises no event; callers follow it with
        /// SemiAxisInvoke.
        /// </summary>
        private void SetNewSemiAxes(double semiAxis1, double semiAxis2)
        {
            _semiAxis1 = semiAxis1 < MinSemiAxis ? MinSemiAxis : semiAxis1;
            _semiAxis2 = semiAxis2 < MinSemiAxis ? MinSemiAxis : semiAxis2;
        }
        private void SemiAxisInvoke()
        {
            SemiAxis1Changed?.Invoke(this, EventArgs.Empty);
            SemiAxis2Changed?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Copies _points before GetInstanceTransform overwrites them, so points holds each
        /// instance's previous ellipse position. It needs _points from an earlier layout and
        /// depends on res and DimensionsMap.Values enumerating in the same order.
        /// </summary>
        private Dictionary<LCSceneObject, Transforms> Recalculate()
        {
            var points = CopyPoints();
            var orders = DimensionsMap.Values.ToList();
            Dictionary<LCSceneObject, Transforms> res = GetInstanceTransform();
            for (int i = 0; i < res.Count; i++)
            {
                Transforms transform = res.ElementAt(i).Value;
                SetOrientation(orders[i], transform);
                SetPosition(orders[i], transform, points[i]);
            }
            return res;
        }
        /// <summary>
        /// Uses the instance's own pivot orientation instead of the computed one only when its X
        /// and Y components are nonzero and W is not -1.
        /// </summary>
        private void SetOrientation(LCSceneObject obj, Transforms transform)
        {
            Quaternion orientation = obj.PivotPoint.Orientation;
            if (!LCMath.IsZero(orientation.X)
                && !LCMath.IsZero(orientation.Y)
                && !LCMath.IsZero(orientation.W + 1))
            {
                transform.Orientation = obj.PivotPoint.Orientation;
            }
        }
        /// <summary>
        /// An instance whose pivot still lies on the ellipse takes the computed position; otherwise
        /// its displacement from its old ellipse point is added. For example, an old point (5, 0)
        /// and a pivot at (5, 1) add (0, 1).
        /// </summary>
        private void SetPosition(LCSceneObject obj, Transforms transform, Vector2 pointOnEllipse)
        {
            Vector3 realPosition = obj.PivotPoint.Position;
            if (IsPointOnEllipse(realPosition)) return;

            transform.Position += GetOffsetFromPoint(pointOnEllipse, realPosition);
            return;
        }
        private Vector3 GetOffsetFromPoint(Vector2 pointOnEllipse, Vector3 realPoint)
        {
            var offsetX = realPoint.X - pointOnEllipse.X;
            var offsetY = realPoint.Y - pointOnEllipse.Y;
            return new Vector3(offsetX, offsetY, 0);
        }
        private Vector2[] CopyPoints()
        {
            Vector2[] copy = new Vector2[_points.Length];
            _points.CopyTo(copy, 0);
            return copy;
        }
        /// <summary>
        /// Counts a position as on the ellipse when the expression is within 0.1 of 1.
        /// </summary>
        private bool IsPointOnEllipse(Vector3 position)
        {
            return Math.Abs(position.X * position.X / SemiAxis1 * SemiAxis1 + position.Y * position.Y / SemiAxis2 * SemiAxis2 - 1) < 0.1;
        }
        #endregion
    }
}
