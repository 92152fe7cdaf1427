/*
 * Drives an interactive 3D manipulator built from parts that can each be picked, kept in
 * gizmoComponents. Mouse input finds the nearest part under a pick ray and highlights it. A left
 * press captures that part against a working plane that the subclass supplies. While captured,
 * each mouse move intersects the ray with that plane into currentIntersectionPosition and calls
 * the subclass's Recalculate. Update then rebuilds the transform and pushes position, orientation
 * and screen scale to every part. The current* pose is the one shown and edited, the last* pose is
 * committed on release or by SetParameters, and GizmoChanged is raised only after a subclass sets
 * changed.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Mathematics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
    public abstract class BaseGizmo : VisualComponent
    {
        /// <summary>
        /// Centre of the gizmo in world space; CalculateLocalAxes recomputes it, and it is passed
        /// to the subclass as the point the working plane goes through.
        /// </summary>
        protected Vector3 origin = Vector3.Zero;
        /// <summary>
        /// Unit-length gizmo axes in world space, rebuilt from transform in CalculateLocalAxes, so
        /// scale never changes their length.
        /// </summary>
        protected Vector3 localXAxis = Vector3.UnitX;
        protected Vector3 localYAxis = Vector3.UnitY;
        protected Vector3 localZAxis = Vector3.UnitZ;
        protected Matrix4x4 transform = Matrix4x4.Identity;
        protected Matrix4x4 inverseTransform = Matrix4x4.Identity;
        /// <summary>
        /// Pose committed at the last button release or SetParameters call; the current* fields
        /// hold the pose being edited and shown.
        /// </summary>
        protected Vector3 lastPosition = Vector3.Zero;
        protected Quaternion lastOrientation = Quaternion.Identity;
        protected Vector3 lastScale = Vector3.One;
        protected Vector3 currentPosition;
        protected Quaternion currentOrientation;
        protected Vector3 currentScale;
        /// <summary>
        /// Part chosen by the last successful press. It stays set after the pointer leaves that
        /// part, so IdleMouseMove can fall back to it and CaptureLogic can reuse it while
        /// IsObjectPicked is true.
        /// </summary>
        protected GizmoComponentEnum currentIntersectedComponent;
        protected GizmoComponentEnum currentHighlightedComponent;
        protected bool captured;
        protected Vector3 lastIntersectionPosition;
        protected Vector3 currentIntersectionPosition;
        /// <summary>
        /// Working plane fixed at press time; every drag step intersects the pick ray with it, so
        /// it is set before captured can become true.
        /// </summary>
        protected Plane intersectionPlane;
        /// <summary>
        /// Set by subclasses to make the next Update raise GizmoChanged; Update clears it.
        /// </summary>
        protected bool changed;
        /// <summary>
        /// True when the capturing press held Alt in a translate or rotate mode; the first drag
        /// step that gets through then raises a copy event and clears the flag.
        /// </summary>
        private bool _isCopyStarted;
        /// <summary>
        /// Screen position of the capturing press; it is not updated during the drag.
        /// </summary>
        private Vector2 _lastMousePosition;
        public event Action GizmoLeftMouseDown;
        public event Action GizmoLeftMouseUp;
        public event GizmoChangedEventHandler GizmoChanged;
        /// <summary>
        /// Whether the pointer was over a part at the last move, as returned by IsPicked().
        /// </summary>
        private bool _picked;
        /// <summary>
        /// Location of the last left press, compared on release to tell a click from a drag.
        /// </summary>
        private Vector2 _previousLocation;

        public bool IsObjectPicked { get; set; }

        protected readonly Dictionary<GizmoComponentEnum, GizmoComponent> gizmoComponents = new();

        /// <summary>
        /// Starts the edited pose equal to the default committed pose: origin, no rotation, unit
        /// scale.
        /// </summary>
        protected BaseGizmo()
        {
            currentPosition = lastPosition;
            currentOrientation = lastOrientation;
            currentScale = lastScale;
        }

        /// <summary>
        /// Dictionary.Add throws if the same id is built twice, so each id maps to exactly one
        /// part.
        /// </summary>
        protected void BuildGizmoComponent(GizmoComponentEnum gizmoComponentId, List<float> componentVertexBuffer) =>
            gizmoComponents.Add(gizmoComponentId, new GizmoComponent(componentVertexBuffer));

        public ManipulationTypes Type { get; protected set; }

        /// <summary>
        /// Gives every part its own copy of the instance data, so per-part state such as
        /// highlighting does not share one object, then registers the original with the base
        /// component.
        /// </summary>
        public override int AddInstance(InstanceData instanceData)
        {
            foreach (GizmoComponent gizmoComponent in gizmoComponents.Values)
            {
                gizmoComponent.AddInstance(InstanceData.Copy(instanceData));
            }

            return base.AddInstance(instanceData);
        }

        public override void DeleteAllInstances()
        {
            foreach (GizmoComponent gizmoComponent in gizmoComponents.Values)
            {
                gizmoComponent.DeleteAllInstances();
            }

            base.DeleteAllInstances();
        }

        public override void SetTransparent(bool isTransparent)
        {
            foreach (GizmoComponent component in gizmoComponents.Values)
            {
                component.SetTransparent(isTransparent);
            }
        }

        /// <summary>
        /// Only GizmoArgs are accepted; other argument types are ignored. Position and orientation
        /// are written to both poses, scale is left as it is, and Update re-lays out the parts at
        /// once.
        /// </summary>
        public override void SetParameters(VisualComponentArgs vcArgs)
        {
            if (vcArgs is not GizmoArgs gizmoArgs) return;

            lastPosition = gizmoArgs.Transform.Position;
            lastOrientation = gizmoArgs.Transform.Orientation;
            currentPosition = lastPosition;
            currentOrientation = lastOrientation;

            Update();
        }

        /// <summary>
        /// Returns a rotation that turns +X onto the given direction. For Direction.Z, rotating by
        /// -π/2 about Y maps (1,0,0) to (0,0,1); X and any unlisted value give the identity.
        /// </summary>
        protected static Matrix4x4 GetAxisTransform(Direction direction)
        {
            Matrix4x4 axisTopTransform = Matrix4x4.Identity;

            switch (direction)
            {
                case Direction.MinusZ:
                    axisTopTransform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitY, MathF.PI / 2);
                    break;
                case Direction.MinusY:
                    axisTopTransform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, -MathF.PI / 2);
                    break;
                case Direction.MinusX:
                    axisTopTransform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, MathF.PI);
                    break;
                case Direction.X:
                    break;
                case Direction.Y:
                    axisTopTransform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, MathF.PI / 2);
                    break;
                case Direction.Z:
                    axisTopTransform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitY, -(MathF.PI / 2));
                    break;
                default:
                    break;
            }

            return axisTopTransform;
        }

        public override IEnumerable<Entity> GetItems()
        {
            return gizmoComponents.Values;
        }

        /// <summary>
        /// Left press and release go to the virtual handlers, and the return value says whether the
        /// gizmo consumed the event; mouse moves are handled but never consumed.
        /// </summary>
        public sealed override bool OnInputEvent(InputEventsArgs args)
        {
            if (args.Type == InputEventType.LeftButton)
            {
                if (args.Down)
                {
                    _previousLocation = args.Location;
                    return OnLeftBtnDown(args);
                }
                else
                {
                    OnLeftBtnUp(args);
                    // After a release, the event is claimed only when a part is highlighted and
                    // either the pointer moved from the press location or it was over a part at
                    // the last move.
                    return IsMouseLocationChanged(args.Location) || _picked ? currentHighlightedComponent != GizmoComponentEnum.None : false;
                }
            }

            if (args.Type == InputEventType.MouseMove)
                OnMouseMove(args);

            return false;
        }

        public sealed override bool IsPicked()
        {
            return _picked;
        }

        /// <summary>
        /// A click counts as moved when X shifts by more than 2 pixels or Y by more than 1. A press
        /// at (100,100) and release at (102,101) is not a move; a release at (103,100) is.
        /// </summary>
        protected virtual bool IsMouseLocationChanged(Vector2 currentMouseLocation)
        {
            var diff = _previousLocation - currentMouseLocation;
            return Math.Abs(diff.X) > 2 || Math.Abs(diff.Y) > 1;
        }

        /// <summary>
        /// GizmoLeftMouseDown is raised only when the press captured a part; the returned flag
        /// tells OnInputEvent whether to consume the press.
        /// </summary>
        protected virtual bool OnLeftBtnDown(InputEventsArgs args)
        {
            CaptureLogic(args);
            if (captured) this.GizmoLeftMouseDown?.Invoke();
            return captured;
        }

        /// <summary>
        /// The event has to fire before OneLeftButtonUp, because that step clears captured, which
        /// is the condition for raising it.
        /// </summary>
        protected virtual void OnLeftBtnUp(InputEventsArgs args)
        {
            if (captured) this.GizmoLeftMouseUp?.Invoke();
            OneLeftButtonUp();
        }

        protected virtual void OnMouseMove(InputEventsArgs args)
        {
            // _picked is refreshed on every move, captured or not, so IsPicked() and the release
            // result follow the pointer.
            _picked = IsPicked(args.Location, out GizmoComponentEnum curInterGizmoComponent);

            if (captured) CapturedMouseMove(args.Location);
            else IdleMouseMove(args.Location);
        }

        /// <summary>
        /// Hover highlighting. When the ray misses every part, the highlight goes back to the last
        /// captured part, or stays off if nothing is highlighted. When the ray hits a part, the
        /// highlight moves to it, and nothing happens if that part is already highlighted.
        /// </summary>
        private void IdleMouseMove(Vector2 mousePos)
        {
            GizmoComponentEnum gizmoComponentId = this.GetIntersectedComponent(mousePos);

            if (gizmoComponentId == GizmoComponentEnum.None)
            {
                if (currentHighlightedComponent == GizmoComponentEnum.None)
                    return;
                else if (currentHighlightedComponent != currentIntersectedComponent)
                    UnhighlightComponent(currentHighlightedComponent);
                currentHighlightedComponent = currentIntersectedComponent;
                if (currentHighlightedComponent != GizmoComponentEnum.None)
                    HighlightComponent(currentHighlightedComponent);
            }
            else
            {
                if (currentHighlightedComponent == GizmoComponentEnum.None)
                {
                    HighlightComponent(gizmoComponentId);
                    currentHighlightedComponent = gizmoComponentId;
                }
                else if (currentHighlightedComponent == gizmoComponentId)
                {
                    return;
                }
                else
                {
                    UnhighlightComponent(currentHighlightedComponent);
                    HighlightComponent(gizmoComponentId);
                    currentHighlightedComponent = gizmoComponentId;
                }
            }
        }

        private void CapturedMouseMove(Vector2 mousePos)
        {
            if (!captured)
                return;

            // The step is skipped when the distance of the pointer from the screen origin differs
            // from that of the press position by less than 1 pixel. _lastMousePosition is set only
            // in CaptureLogic, so the comparison is with the press, not with the previous move.
            if (Math.Abs(_lastMousePosition.Length() - mousePos.Length()) < 1)
                return;

            // If the ray does not meet the working plane, this drag step is dropped and the pose
            // is left unchanged.
            if (!GetWorkingPlaneIntersection(mousePos, out currentIntersectionPosition))
                return;

            // The copy event carries the pose from before this step, is raised ahead of
            // Recalculate, and fires once per Alt-press.
            if (_isCopyStarted)
            {
                OnGizmoChanged(currentPosition, currentOrientation, currentScale, true);
                _isCopyStarted = false;
            }

            // Recalculate runs with currentIntersectionPosition already updated; Update then
            // re-lays out the parts and raises GizmoChanged if changed was set.
            Recalculate();
            Update();
        }

        /// <summary>
        /// Commits the edited pose as the new baseline. The highlight is kept while an object is
        /// picked, so it still shows which part a later press will drag.
        /// </summary>
        private void OneLeftButtonUp()
        {
            lastPosition = currentPosition;
            lastOrientation = currentOrientation;
            lastScale = currentScale;

            if (!IsObjectPicked) {
                currentHighlightedComponent = GizmoComponentEnum.None;
            }
            captured = false;
        }

        /// <summary>
        /// When neither the stored nor the new hit is a part, this returns false without touching
        /// _picked; otherwise _picked becomes whether the ray hits a part now.
        /// </summary>
        private bool IsPicked(Vector2 location, out GizmoComponentEnum tempIntersectedComponent)
        {
            tempIntersectedComponent = GetIntersectedComponent(location);

            if (currentIntersectedComponent == GizmoComponentEnum.None && tempIntersectedComponent == GizmoComponentEnum.None)
                return false;
            _picked = tempIntersectedComponent != GizmoComponentEnum.None;

            return _picked;
        }

        /// <summary>
        /// Press handling. Once an object is picked, a press that misses every part still grabs the
        /// previous part, so dragging can start anywhere. A hit marks the object as picked, makes
        /// the hit part current and the only highlighted one, then gets a working plane through
        /// origin from the subclass, using the eye position.
        /// </summary>
        protected void CaptureLogic(InputEventsArgs args)
        {
            bool isHit;

            isHit = IsPicked(args.Location, out GizmoComponentEnum tempIntersectedComponent);

            if (IsObjectPicked && tempIntersectedComponent == GizmoComponentEnum.None)
            {
                isHit = true;
                tempIntersectedComponent = currentIntersectedComponent;
            }

            if (!isHit)
            {
                captured = false;
                return;
            }

            IsObjectPicked = true;

            if (tempIntersectedComponent != GizmoComponentEnum.None)
                currentIntersectedComponent = tempIntersectedComponent;

            if (currentHighlightedComponent != currentIntersectedComponent)
            {
                currentHighlightedComponent = currentIntersectedComponent;
                UnhighlightAllComponents();
                HighlightComponent(currentHighlightedComponent);
            }

            // Reached when an object is picked but no part has ever been hit; no plane can be
            // built, so captured and the stored press position are left as they were.
            if (currentIntersectedComponent == GizmoComponentEnum.None)
                return;

            intersectionPlane = this.GetWorkingPlane(args.Location, currentIntersectedComponent);
            // Capture relies on GetWorkingPlaneIntersection, which reports success only when the
            // ray meets the plane.
            captured = this.GetWorkingPlaneIntersection(args.Location, out lastIntersectionPosition);

            // Alt-drag copy applies only to the translate and rotate types; any other type, or a
            // failed capture, clears it.
            if (captured && (Type == ManipulationTypes.Translate ||
                             Type == ManipulationTypes.TranslationWithRotation ||
                             Type == ManipulationTypes.Rotate))
            {
                if (args.Down && args.Type == InputEventType.LeftButton && args.KeyHold.HasFlag(KeyHold.Alt))
                {
                    _isCopyStarted = true;
                }
                else
                {
                    _isCopyStarted = false;
                }
            }
            else
            {
                _isCopyStarted = false;
            }

            this._lastMousePosition = args.Location;
        }

        /// <summary>
        /// The part needs at least one instance, since First throws on an empty sequence.
        /// </summary>
        private void HighlightComponent(GizmoComponentEnum componentId)
        {
            if (gizmoComponents.TryGetValue(componentId, out var component))
            {
                var instanceId = component.Instances.First().Key;
                component.HighlightInstance(instanceId);
                OnVisualStateChanged();
            }
        }

        private void UnhighlightComponent(GizmoComponentEnum componentId)
        {
            if (gizmoComponents.TryGetValue(componentId, out var component))
            {
                var instanceId = component.Instances.First().Key;
                component.UnhighlightInstance(instanceId);
                OnVisualStateChanged();
            }
        }

        /// <summary>
        /// Clears every part's highlight and sends one notification after the loop instead of one
        /// per part.
        /// </summary>
        private void UnhighlightAllComponents()
        {
            foreach (var (component, gizmoComponent) in gizmoComponents)
            {

                var instanceId = gizmoComponent.Instances.First().Key;
                gizmoComponent.UnhighlightInstance(instanceId);
            }
            OnVisualStateChanged();
        }

        protected GizmoComponentEnum GetIntersectedComponent(Vector2 mouseAbsolutePosition)
        {
            Ray ray = Viewport.GetPickRay(mouseAbsolutePosition);
            return GetIntersectedComponent(ray);
        }

        /// <summary>
        /// Keeps the nearest hit. Because the comparison is strict, a tie keeps the part met first
        /// in dictionary order, and no hit gives None.
        /// </summary>
        private GizmoComponentEnum GetIntersectedComponent(Ray ray)
        {
            GizmoComponentEnum intersectedComponent = GizmoComponentEnum.None;
            float intersectionDistance = float.MaxValue;

            foreach ((GizmoComponentEnum component, GizmoComponent gizmoComponent) in gizmoComponents)
            {
                if (gizmoComponent.Intersects(ray, out float distance)
                    && distance < intersectionDistance)
                {
                    intersectedComponent = component;
                    intersectionDistance = distance;
                }
            }

            return intersectedComponent;
        }

        private bool GetWorkingPlaneIntersection(Vector2 mouseAbsolutePosition, out Vector3 intersectionPosition)
        {
            Ray ray = Viewport.GetPickRay(mouseAbsolutePosition);
            return Collision.RayIntersectsPlane(ray, intersectionPlane, out intersectionPosition);
        }

        /// <summary>
        /// The eye position is the pick ray's origin. The plane goes through origin, the gizmo
        /// centre from the latest CalculateLocalAxes.
        /// </summary>
        private Plane GetWorkingPlane(Vector2 mouseAbsolutePosition, GizmoComponentEnum component)
        {
            Ray ray = Viewport.GetPickRay(mouseAbsolutePosition);
            Vector3 eyePos = ray.Position;
            return GetIntersectionPlane(origin, component, eyePos);
        }

        protected abstract Plane GetIntersectionPlane(Vector3 pointInPlane, GizmoComponentEnum intersectedComponent, Vector3 eyePos);

        /// <summary>
        /// Row-vector order: scale by ScreenScale, then rotate, then translate. Size comes from
        /// ScreenScale, which UpdateInternal refreshes first; currentScale is not used here.
        /// </summary>
        protected virtual void UpdateTransform()
        {
            Matrix4x4 scaleMatrix = Matrix4x4.CreateScale(ScreenScale);
            Matrix4x4 orientationMatrix = Matrix4x4.CreateFromQuaternion(currentOrientation);
            Matrix4x4 translationMatrix = Matrix4x4.CreateTranslation(currentPosition);
            transform = scaleMatrix * orientationMatrix * translationMatrix;
            inverseTransform = transform.Inverse();
        }

        /// <summary>
        /// Each axis is the transformed unit point minus the transformed origin, normalized to
        /// remove scale. Example: ScreenScale 2, 90° about Z, position (5,0,0): UnitX maps to
        /// (5,2,0), so localXAxis is (0,1,0).
        /// </summary>
        protected void CalculateLocalAxes()
        {
            origin = Vector3.Transform(Vector3.Zero, transform);
            Vector3 xAxis = Vector3.Transform(Vector3.UnitX, transform);
            Vector3 yAxis = Vector3.Transform(Vector3.UnitY, transform);
            Vector3 zAxis = Vector3.Transform(Vector3.UnitZ, transform);
            localXAxis = Vector3.Normalize(xAxis - origin);
            localYAxis = Vector3.Normalize(yAxis - origin);
            localZAxis = Vector3.Normalize(zAxis - origin);
        }

        protected virtual void UpdateComponents()
        {
            foreach (var component in gizmoComponents.Values)
            {
                component.UpdateParentScale(ScreenScale);
                component.UpdateParentOrientation(currentOrientation);
                component.UpdateParentPosition(currentPosition);
            }
        }

        /// <summary>
        /// Redraw is requested before GizmoChanged is raised, and changed is cleared before
        /// raising, so a handler that calls Update does not raise the event again.
        /// </summary>
        public sealed override void Update()
        {
            UpdateInternal();
            OnVisualStateChanged();
            if (changed)
            {
                changed = false;
                EmitGizmoChanged(currentPosition, currentOrientation, currentScale);
            }
        }

        /// <summary>
        /// A viewport change re-lays out the parts for the new screen scale but never raises
        /// GizmoChanged.
        /// </summary>
        protected override void UpdateByViewportChanged()
        {
            UpdateInternal();
            OnViewportChanged();
        }

        /// <summary>
        /// Order matters: screen scale comes before the transform, and the transform before the
        /// axes and the parts.
        /// </summary>
        private void UpdateInternal()
        {
            UpdateScreenScale(this.currentPosition);
            UpdateTransform();
            CalculateLocalAxes();
            UpdateComponents();
        }

        protected abstract void Recalculate();

        protected virtual void EmitGizmoChanged(
            Vector3 position,
            Quaternion orientation,
            Vector3 scale)
        {
            OnGizmoChanged(position, orientation, scale, false);
        }

        /// <summary>
        /// The event is read once into a local, so the null check and the call use the same handler
        /// list.
        /// </summary>
        protected void OnGizmoChanged(
            Vector3 position,
            Quaternion orientation,
            Vector3 scale,
            bool isCopyPasteObject = false)
        {
            var gizmoChCoord = GizmoChanged;
            gizmoChCoord?.Invoke(this, new GizmoChangedEventArgs(position, orientation, scale, isCopyPasteObject));
        }
    }
}
