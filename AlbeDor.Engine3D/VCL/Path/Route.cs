/*
 * Draws an editable route. Each stored position gets a sphere node and each consecutive pair a
 * cylinder arc; a closed route with more than two points also gets an arc back to the start.
 * Positions are kept in a dictionary keyed by index, which is refilled as 0..n-1 whenever a whole
 * list is set. A hidden pickable arc mirrors every visible arc so rays can hit segments. MouseMove
 * uses it to place a temporary node on the hovered segment, and a later CreatePointArgs inserts
 * the new point right after that segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Global;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.VCL.Path {
    public class Route : VisualComponent {
        private readonly SphereNode _tempNode;
        private readonly SphereNode _node;
        private readonly SphereNode _taggedNode;
        private readonly CylinderArc _arc;
        private readonly CylinderArc _pickableArc;
        private bool _isClosed;
        private const float NodeDiameter = 0.025f;
        private const float TempNodeDiameter = 0.025f;
        private const float ArcDiameter = 0.015f;
        private const float PickableArcDiameter = 0.015f;
        /// <summary>
        /// Key of the node that MouseMove found under the mouse, or -1. After an insert it holds
        /// the new point's key, and MovePickedPointArgs moves the point with this key.
        /// </summary>
        private int _pointIdUnderMouse = -1;
        /// <summary>
        /// Index-keyed positions. Positions, BuildPath and insertion all follow the dictionary's
        /// enumeration order.
        /// </summary>
        private Dictionary<int, Vector3> _positions;

        public Route(IReadOnlyList<Vector3> points, bool isClosed, bool isSelect) {
            SetPoints(points);
            _isClosed = isClosed;

            var color = isSelect
                ? ColorSettings.SelectRouteColor
                : ColorSettings.RouteColor;

            _taggedNode = new SphereNode(ColorSettings.TaggedSphereNodeColor, NodeDiameter);
            _node = new SphereNode(color, NodeDiameter);
            _tempNode = new SphereNode(color, TempNodeDiameter);
            // The temp node starts empty and only gets an instance while the mouse hovers a
            // segment.
            _tempNode.DeleteAllInstances();
            _arc = new CylinderArc(color, ArcDiameter);
            // Its instances are added hidden and GetItems does not return it; it exists only for
            // ray tests.
            _pickableArc = new CylinderArc(new Vector4(1, 0, 0, 1), PickableArcDiameter);
        }

        public override VCLAlpha Alpha => VCLAlpha.Route;
        public IReadOnlyList<Vector3> Positions => _positions.Values.ToList();

        public void Rebuild() {
            if (!Visible) {
                return;
            }

            BuildPath();
            OnVisualStateChanged();
        }

        public bool TrySelect(Vector2 location) {
            var ray = Viewport.GetPickRay(location);

            int pointId;
            Vector3 intersectPoint;
            // A hit on any node or any segment counts as a selection; the ids found are discarded.
            if (_node.TryIntersection(ray, out pointId) || _pickableArc.TryIntersection(ray, out intersectPoint, out pointId)) {
                return true;
            }

            return false;
        }

        public void ChangePoints(IReadOnlyList<Vector3> points) {
            SetPoints(points);
            Rebuild();
        }

        public void SetIsClosed(bool value) {
            if (_isClosed == value) {
                return;
            }

            _isClosed = value;
            Rebuild();
        }

        public override IEnumerable<Entities.Entity> GetItems() {
            return new List<Entities.Entity> {
                _arc,
                _node,
                _tempNode,
            };
        }

        public override void Update() {
            OnVisualStateChanged();
        }

        protected override void UpdateByViewportChanged() {
            // Node and arc sizes come from ScreenScale, so a viewport change needs a full rebuild
            // before it is reported.
            Rebuild();
            OnViewportChanged();
        }

        public void MouseMove(Vector2 mouseLocation) {
            var ray = Viewport.GetPickRay(mouseLocation);
            int arcIndex;
            Vector3 arcPoint;
            // Clearing the marker on every move keeps at most one, on the segment currently
            // hovered.
            _tempNode.DeleteAllInstances();

            // A node hit takes priority. On a miss, TryIntersection sets _pointIdUnderMouse back
            // to -1, so CanCapturePoint reflects only the last move.
            if (_node.TryIntersection(ray, out _pointIdUnderMouse)) {

            } else if (_pickableArc.TryIntersection(ray, out arcPoint, out arcIndex)) {
                // For the closing segment of a closed route the index is the last key, so its end
                // point is the first point.
                var p1 = _positions[arcIndex];
                var p2 = _positions.TryGetValue(arcIndex + 1, out var next) ? next : _positions[0];
                // The marker appears only when the foot of the hit lies within the segment. It is
                // keyed by the segment's start key.
                if (GetProjectionPoint(p1, p2, arcPoint, out var projectionPoint)) {
                    var instance = new InstanceData(projectionPoint, Quaternion.Identity, ScreenScale) { Visible = true };
                    _tempNode.AddInstance(arcIndex, instance);
                }
            }

            Update();
        }

        public bool CanCapturePoint() {
            return _pointIdUnderMouse >= 0;
        }

        public bool HasTempPoint() {
            return _tempNode.Instances.Any();
        }

        public override void SetParameters(VisualComponentArgs vcArgs) {
            if (vcArgs is not RouteArgs) {
                return;
            }

            if (vcArgs is CreatePointArgs createPointArgs) {
                if (_tempNode.Instances.Any()) {
                    var tempInstance = _tempNode.Instances.First();
                    var points = _positions.Values.ToList();
                    // The new point goes right after the hovered segment's start. A marker on
                    // segment 2 puts it at list index 3, shifts later points up and rekeys 0..n.
                    // It also leaves _pointIdUnderMouse at 3, so a following MovePickedPointArgs
                    // drags the new point.
                    _pointIdUnderMouse = tempInstance.Key + 1;
                    points.Insert(_pointIdUnderMouse, createPointArgs.Position);
                    SetPoints(points);
                    _tempNode.DeleteAllInstances();
                } else {
                    // With no temp marker the point is appended after the highest key; on an empty
                    // route it takes key 0.
                    int index = _positions.Keys.DefaultIfEmpty(-1).Max() + 1;
                    _positions[index] = createPointArgs.Position;
                }
            } else if (vcArgs is MovePickedPointArgs movePickedPointArgs) {
                // With no point under the mouse, this moves key Count - 1, which is the last point
                // when the keys run 0..n-1.
                int index = _pointIdUnderMouse >= 0 ? _pointIdUnderMouse : _positions.Count - 1;
                _positions[index] = movePickedPointArgs.Position;
            }

            Rebuild();
        }

        public virtual void Clear() {
            _positions.Clear();
            _node.DeleteAllInstances();
            _arc.DeleteAllInstances();
            _pickableArc.DeleteAllInstances();
            _tempNode.DeleteAllInstances();
        }

        /// <summary>
        /// Projects from onto the segment p1-p2. val is the dot product of (from - p1) and (p2 -
        /// p1), divided by the squared length. For p1 (0,0,0), p2 (2,0,0) and from (0.5,1,0), val
        /// is 0.25 and the point is (0.5,0,0). A val outside 0..1 means the foot lies past an end,
        /// and the method returns false.
        /// </summary>
        private bool GetProjectionPoint(Vector3 p1, Vector3 p2, Vector3 from, out Vector3 point) {
            point = Vector3.Zero;

            var dist2 = Vector3.DistanceSquared(p1, p2);
            var val = ((from.X - p1.X) * (p2.X - p1.X) + (from.Y - p1.Y) * (p2.Y - p1.Y) +
                       (from.Z - p1.Z) * (p2.Z - p1.Z)) / dist2;
            if (val < 0 || val > 1) {
                return false;
            }

            point.X = p1.X + val * (p2.X - p1.X);
            point.Y = p1.Y + val * (p2.Y - p1.Y);
            point.Z = p1.Z + val * (p2.Z - p1.Z);
            return true;
        }

        private void SetPoints(IReadOnlyList<Vector3> points) {
            // Replaces the dictionary with keys 0..n-1 in list order, dropping all previous keys.
            _positions = points.Select((s, i) => new { s, i }).ToDictionary(x => x.i, x => x.s);
        }

        private void BuildPath() {
            _node.DeleteAllInstances();
            _arc.DeleteAllInstances();
            _pickableArc.DeleteAllInstances();

            var indexToPosition = _positions.ToList();

            if (indexToPosition.Count > 0) {
                BuildNode(indexToPosition[0]);

                for (var i = 1; i < indexToPosition.Count; i++) {
                    BuildNode(indexToPosition[i]);
                    // Arc i - 1 runs from entry i - 1 to entry i and is keyed by list position.
                    BuildArc(indexToPosition[i - 1].Value, indexToPosition[i].Value, i - 1);
                }

                // The closing arc is keyed by the last key, which matches MouseMove wrapping that
                // key's end point to key 0.
                if (_isClosed && indexToPosition.Count > 2) {
                    BuildArc(indexToPosition.Last().Value, indexToPosition[0].Value,
                        indexToPosition[indexToPosition.Count - 1].Key);
                }
            }

            // The temp marker survives a rebuild but is rescaled to the current ScreenScale.
            _tempNode.Instances.Values.ForEach(a => { a.Scale = ScreenScale; });
        }

        private void BuildNode(KeyValuePair<int, Vector3> indexToPosition) {
            var screenScale = ScreenScale;
            var instance = new InstanceData(indexToPosition.Value, Quaternion.Identity, screenScale) { Visible = true };
            _node.AddInstance(indexToPosition.Key, instance);
        }
        
        private void BuildArc(Vector3 start, Vector3 end, int index) {
            var vector = end - start;
            var orientation = LCMath.GetOrientation(vector, (float)Math.PI / 2f);
            // The middle scale component takes the segment length, and the other two take
            // ScreenScale X and Y.
            var scale = new Vector3(ScreenScale.X, vector.Length(), ScreenScale.Y);
            var instance = new InstanceData(start, orientation, scale) { Visible = true };
            _arc.AddInstance(index, instance);
            
            var pickableArcInstance = new InstanceData(start, orientation, scale) { Visible = false };
            _pickableArc.AddInstance(index, pickableArcInstance);
        }
    }
    
    /// <summary>
    /// Base for route commands that carry a position; SetParameters ignores args that do not derive
    /// from it.
    /// </summary>
    public abstract class RouteArgs : VisualComponentArgs {
        public RouteArgs(Vector3 position) {
            Position = position;
        }

        public Vector3 Position { get; }
    }
}
