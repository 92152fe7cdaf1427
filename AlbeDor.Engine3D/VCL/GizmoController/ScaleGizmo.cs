/*
 * Scales a box with six face handles by dragging one handle along its local axis. SetParameters
 * builds a box centered on the local origin from the target scale. On each drag step, Recalculate
 * moves the pointer hits into the gizmo's local frame, ApplyDelta resizes the box from
 * initialAabBox, and PlaceComponents moves the handles onto the new face centers. The new size and
 * world-space center are then stored for EmitGizmoChanged. Mouse down resets the working box to
 * the committed one, and mouse up commits it. Shift or Ctrl mirror the change onto the opposite
 * face.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.Resources;
using AlbeDor.Mathematics;
using System.Linq;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
    public class ScaleGizmo : BaseGizmo
    {
        protected static float componentSize = 0.5f;

        /// <summary>
        /// initialAabBox is the box committed at the last button release, and currentAabBox is the
        /// working box during a drag. Both are local to the gizmo transform.
        /// </summary>
        private BoundingBox initialAabBox = new BoundingBox(Vector3.Zero, Vector3.Zero);
        private BoundingBox currentAabBox = new BoundingBox(Vector3.Zero, Vector3.Zero);

        /// <summary>
        /// The smallest allowed box extent on each axis, taken from GizmoArgs.MinSizes.
        /// </summary>
        private Vector3 minSizes = Vector3.Zero;
        /// <summary>
        /// The world-space center of currentAabBox, reported in place of the gizmo position.
        /// </summary>
        private Vector3 globalCenter = Vector3.Zero;

        private bool _symmetricalMode;
        protected bool xySymmetricalMode;

        public override VCLAlpha Alpha => VCLAlpha.ScaleGizmo;

        public ScaleGizmo() {}

        /// <summary>
        /// Projects both points onto the line through origin1 along axis and returns their
        /// difference, so only movement along that axis survives. With a unit axis through the zero
        /// origin, only that axis's component is nonzero.
        /// </summary>
        private static Vector3 GetProjection(Vector3 current, Vector3 last, Vector3 origin1, Vector3 axis)
        {
            var projectionPosition = Utilities.Project(current, origin1, axis);
            var projectionD = Utilities.Project(last, origin1, axis);

            return projectionPosition - projectionD;
        }

        /// <summary>
        /// Offsets are added to initialAabBox rather than to the working box, so each call
        /// recomputes the box instead of accumulating. Example: with an initial X range of [-1, 1],
        /// XFar with dx 0.5 gives max.X 1.5; in symmetrical mode min.X also becomes -1.5.
        /// </summary>
        private void ApplyDelta(float dx, float dy, float dz)
        {
            var min = currentAabBox.Minimum;
            var max = currentAabBox.Maximum;

            switch (currentIntersectedComponent)
            {
                case GizmoComponentEnum.XNear:
                    min.X = initialAabBox.Minimum.X + dx;

                    // The mirrored face moves by the opposite amount, which keeps the box center
                    // fixed.
                    if (_symmetricalMode)
                    {
                        max.X = initialAabBox.Maximum.X - dx;
                    }
                    // Copies the X range just computed onto Y, so the X and Y extents stay equal.
                    if (xySymmetricalMode)
                    {
                        min.Y = min.X;
                        max.Y = max.X;
                    }
                    break;
                case GizmoComponentEnum.XFar:
                    max.X = initialAabBox.Maximum.X + dx;

                    if (_symmetricalMode)
                    {
                        min.X = initialAabBox.Minimum.X - dx;
                    }
                    if (xySymmetricalMode)
                    {
                        min.Y = min.X;
                        max.Y = max.X;
                    }
                    break;
                case GizmoComponentEnum.YNear:
                    min.Y = initialAabBox.Minimum.Y + dy;

                    if (_symmetricalMode)
                    {
                        max.Y = initialAabBox.Maximum.Y - dy;
                    }
                    if (xySymmetricalMode)
                    {
                        min.X = min.Y;
                        max.X = max.Y;
                    }
                    break;
                case GizmoComponentEnum.YFar:
                    max.Y = initialAabBox.Maximum.Y + dy;

                    if (_symmetricalMode)
                    {
                        min.Y = initialAabBox.Minimum.Y - dy;
                    }
                    if (xySymmetricalMode)
                    {
                        min.X = min.Y;
                        max.X = max.Y;
                    }
                    break;
                case GizmoComponentEnum.ZNear:
                    min.Z = initialAabBox.Minimum.Z + dz;

                    if (_symmetricalMode)
                    {
                        max.Z = initialAabBox.Maximum.Z - dz;
                    }
                    break;
                case GizmoComponentEnum.ZFar:
                    max.Z = initialAabBox.Maximum.Z + dz;

                    if (_symmetricalMode)
                    {
                        min.Z = initialAabBox.Minimum.Z - dz;
                    }
                    break;
            }

            // A candidate box is discarded if it drops below minSizes on any axis or turns inside
            // out; the previous working box then stays. Example: with a minimum X of 0.5 and an
            // initial range of [-1, 1], XNear with dx 1.8 moves min.X to 0.8. That leaves a width
            // of 0.2, so the step is rejected.
            var newAabBox = new BoundingBox(min, max);

            var newSize = newAabBox.GetSize();
            bool isValid = newSize.X >= minSizes.X && newSize.Y >= minSizes.Y && newSize.Z >= minSizes.Z &&
                           newAabBox.Maximum.X >= newAabBox.Minimum.X &&
                           newAabBox.Maximum.Y >= newAabBox.Minimum.Y &&
                           newAabBox.Maximum.Z >= newAabBox.Minimum.Z;

            if (isValid)
            {
                currentAabBox = newAabBox;
            }
        }

        /// <summary>
        /// A handle that was never registered is skipped; otherwise only its first instance is
        /// moved.
        /// </summary>
        private void PlaceComponent(GizmoComponentEnum componentId, Vector3 position)
        {
            if (!gizmoComponents.TryGetValue(componentId, out var gizmoComponent))
            {
                return;
            }

            int instanceId = gizmoComponent.Instances.First().Key;
            gizmoComponent.UpdateInstancePosition(instanceId, position);
        }

        /// <summary>
        /// Each handle sits at the center of its face: on the near or far bound of its own axis,
        /// and at the box center on the other two. With a box from (-1,-2,-3) to (1,2,3), XFar goes
        /// to (1, 0, 0).
        /// </summary>
        protected void PlaceComponents()
        {
            var xMin = currentAabBox.Minimum.X;
            var yMin = currentAabBox.Minimum.Y;
            var zMin = currentAabBox.Minimum.Z;

            var xMax = currentAabBox.Maximum.X;
            var yMax = currentAabBox.Maximum.Y;
            var zMax = currentAabBox.Maximum.Z;

            var xCenter = (xMax + xMin) / 2;
            var yCenter = (yMax + yMin) / 2;
            var zCenter = (zMax + zMin) / 2;

            PlaceComponent(GizmoComponentEnum.XNear, new Vector3(xMin, yCenter, zCenter));
            PlaceComponent(GizmoComponentEnum.XFar, new Vector3(xMax, yCenter, zCenter));

            PlaceComponent(GizmoComponentEnum.YNear, new Vector3(xCenter, yMin, zCenter));
            PlaceComponent(GizmoComponentEnum.YFar, new Vector3(xCenter, yMax, zCenter));

            PlaceComponent(GizmoComponentEnum.ZNear, new Vector3(xCenter, yCenter, zMin));
            PlaceComponent(GizmoComponentEnum.ZFar, new Vector3(xCenter, yCenter, zMax));
        }

        /// <summary>
        /// The inverse transform brings the intersection points into the gizmo frame, where the box
        /// axes are the unit axes. Each projection's own component is then the signed drag distance
        /// along that axis.
        /// </summary>
        protected override void Recalculate()
        {
            var currentLocal = Vector3.Transform(currentIntersectionPosition, inverseTransform);
            var lastLocal = Vector3.Transform(lastIntersectionPosition, inverseTransform);

            var origin = Vector3.Zero;

            var projX = GetProjection(currentLocal, lastLocal, origin, Vector3.UnitX);
            var projY = GetProjection(currentLocal, lastLocal, origin, Vector3.UnitY);
            var projZ = GetProjection(currentLocal, lastLocal, origin, Vector3.UnitZ);

            ApplyDelta(projX.X, projY.Y, projZ.Z);
            PlaceComponents();

            // The center shifts when only one face is dragged. For example, an X range of [-1,
            // 1.5] has a local center of 0.25, which transform carries to world space.
            currentScale = currentAabBox.GetSize();
            globalCenter = Vector3.Transform(currentAabBox.GetCenter(), transform);
            changed = true;
        }

        /// <summary>
        /// With System.Numerics row vectors, rotation * translation rotates first and then
        /// translates. Scale lives in the box, not in this matrix.
        /// </summary>
        protected override void UpdateTransform()
        {
            var rotation = Matrix4x4.CreateFromQuaternion(currentOrientation);
            var translation = Matrix4x4.CreateTranslation(currentPosition);
            transform = rotation * translation;
            inverseTransform = transform.Inverse();
        }

        /// <summary>
        /// Each handle is resized by the screen scale at its absolute position. A handle with no
        /// position keeps its scale but still receives the parent orientation and position.
        /// </summary>
        protected override void UpdateComponents()
        {
            foreach (var gizmoComponent in gizmoComponents.Select(keyValuePair => keyValuePair.Value))
            {
                if (GetComponentAbsolutePosition(gizmoComponent, currentPosition, out var componentAbsolutePosition))
                {
                    var screenScale = GetScreenScale(componentAbsolutePosition);
                    gizmoComponent.UpdateScale(screenScale);
                }
                gizmoComponent.UpdateParentOrientation(currentOrientation);
                gizmoComponent.UpdateParentPosition(currentPosition);
            }
        }

        /// <summary>
        /// The absolute position is the parent position plus the relative offset, with no rotation
        /// applied. When the component has no position, the method leaves the parent position in
        /// place and returns false.
        /// </summary>
        private bool GetComponentAbsolutePosition(GizmoComponent gizmoComponent, Vector3 parentPosition,
            out Vector3 componentAbsolutePosition)
        {
            componentAbsolutePosition = parentPosition;
            if (!gizmoComponent.GetPosition(out var componentRelativePosition))
            {
                return false;
            }
            componentAbsolutePosition = parentPosition + componentRelativePosition;
            return true;
        }

        /// <summary>
        /// The position argument is not used. globalCenter is sent instead, because resizing one
        /// side shifts the center.
        /// </summary>
        protected override void EmitGizmoChanged(Vector3 position, Quaternion orientation, Vector3 scale)
        {
            OnGizmoChanged(globalCenter, orientation, scale, false);
        }

        /// <summary>
        /// Args of any other type are ignored. The box extends half the scale on each side of the
        /// origin: scale (2, 4, 6) gives (-1,-2,-3) to (1,2,3). The handles are placed before the
        /// base call.
        /// </summary>
        public override void SetParameters(VisualComponentArgs vcArgs)
        {
            if (vcArgs is not GizmoArgs gizmoArgs) { return; }

            _symmetricalMode = gizmoArgs.SymmetricalMode;
            minSizes = gizmoArgs.MinSizes;
            lastScale = currentScale = gizmoArgs.Transform.Scale;

            var min = new Vector3(-lastScale.X / 2, -lastScale.Y / 2, -lastScale.Z / 2);
            var max = new Vector3(lastScale.X / 2, lastScale.Y / 2, lastScale.Z / 2);

            currentAabBox = initialAabBox = new BoundingBox(min, max);

            PlaceComponents();

            base.SetParameters(vcArgs);
        }

        /// <summary>
        /// Modifier keys are read at each press and override the symmetrical mode from
        /// SetParameters. Ctrl turns on both modes. Resetting the working box drops any uncommitted
        /// result.
        /// </summary>
        protected override bool OnLeftBtnDown(InputEventsArgs args)
        {
            _symmetricalMode = args.KeyHold.HasFlag(KeyHold.Shift) || args.KeyHold.HasFlag(KeyHold.Ctrl);
            xySymmetricalMode = args.KeyHold.HasFlag(KeyHold.Ctrl);

            currentAabBox = initialAabBox;

            return base.OnLeftBtnDown(args);
        }

        /// <summary>
        /// Makes the dragged box the starting point for the next drag.
        /// </summary>
        protected override void OnLeftBtnUp(InputEventsArgs args)
        {
            initialAabBox = currentAabBox;
            base.OnLeftBtnUp(args);
        }

        /// <summary>
        /// The drag plane always contains the handle's axis. The first candidate normal is used
        /// unless the view direction lies within 30 degrees of that plane (absolute cosine below
        /// 0.5). In that case the other perpendicular axis becomes the normal, so the plane is
        /// never hit nearly edge-on.
        /// </summary>
        protected override Plane GetIntersectionPlane(Vector3 pointInPlane, GizmoComponentEnum intersectedComponent, Vector3 eyePos)
        {
            var viewDir = Vector3.Normalize(pointInPlane - eyePos);

            switch (intersectedComponent)
            {
                case GizmoComponentEnum.XNear:
                case GizmoComponentEnum.XFar:
                    var axis1 = localZAxis;
                    var axis2 = localYAxis;
                    if (MathF.Abs(Vector3.Dot(viewDir, axis1)) < 0.5f)
                    {
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis2);
                    }
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis1);
                case GizmoComponentEnum.YNear:
                case GizmoComponentEnum.YFar:
                    var axis3 = localZAxis;
                    var axis4 = localXAxis;
                    if (MathF.Abs(Vector3.Dot(viewDir, axis3)) < 0.5f)
                    {
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis4);
                    }
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis3);
                case GizmoComponentEnum.ZNear:
                case GizmoComponentEnum.ZFar:
                    var axis5 = localYAxis;
                    var axis6 = localXAxis;
                    if (MathF.Abs(Vector3.Dot(viewDir, axis5)) < 0.5f)
                    {
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis6);
                    }
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis5);
                default:
                    throw new Exception(Resources.Resources.Excep_UnknownGizmoComponent);
            }
        }
    }
}
