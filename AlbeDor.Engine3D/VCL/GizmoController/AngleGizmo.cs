/*
 * Shows and edits an angular range on an ellipse: a filled elliptical sector, two cube handles at
 * the start and end angles, and two thin lines through the center along the semi-axes.
 * SetParameters takes position, orientation and scale from GizmoArgs and, for RadialGizmoArgs,
 * also the semi-axes and angles, then rebuilds the geometry. While a handle is dragged,
 * Recalculate maps the cursor into local space, turns it into a start or sweep angle in degrees,
 * rebuilds the affected buffers and raises AngleGizmoChanged. Components live in the inherited
 * gizmoComponents map under XY for the sector, X and Y for the handles, and XZ and Z for the
 * lines. Each Update method adds its key on the first call and refreshes that component on later
 * calls.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Mathematics;
using System.Numerics;

using GizmoComponentsContainer = System.Collections.Generic.Dictionary<AlbeDor.Engine3D.VCL.GizmoController.GizmoComponentEnum,
    AlbeDor.Engine3D.VCL.GizmoController.GizmoComponent>;

using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using static AlbeDor.Engine3D.VCL.GizmoController.GizmoComponentEnum;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
    public class AngleGizmo : BaseGizmo
    {
        /// <summary>
        /// Raised at the end of Recalculate with the current start and sweep angles in degrees.
        /// </summary>
        public event Action<Object, AngleGizmoChangedEventArgs>? AngleGizmoChanged;
        private float _startAngle;
        /// <summary>
        /// Half of the X scale from RadialGizmoArgs; it sets the ellipse's extent along local X and
        /// the half-length of the horizontal line.
        /// </summary>
        private double _bigSemiAxis = 10;
        /// <summary>
        /// Half of the Y scale from RadialGizmoArgs; it sets the ellipse's extent along local Y and
        /// the half-length of the vertical line.
        /// </summary>
        private double _smallSemiAxis = 5;
        /// <summary>
        /// The default of 360 makes the constructor build a full ellipse.
        /// </summary>
        private float _sweepAngle = 360; // Start angle - start angle + sweep angle == Sweep angle gizmo

        /// <summary>
        /// Builds every component from the default semi-axes 10 and 5 and a full sweep; the handles
        /// get no position here, because the handle update methods only place a handle that already
        /// exists.
        /// </summary>
        public AngleGizmo()
        {
            Type = ManipulationTypes.ClusterAngle;

            UpdateLines();
            UpdateEllipseGizmoComponent();
            UpdateStartAngleGizmoComponent();
            UpdateSweepAngleGizmoComponent();

            SetTransparent(true);
        }


        #region Необходимые методы

        public override VCLAlpha Alpha => VCLAlpha.AngleGizmo;

        public override void SetParameters(VisualComponentArgs vcArgs)
        {
            // Arguments of any other type leave the gizmo unchanged.
            if(vcArgs is not GizmoArgs manipArgs)
                return;

            lastPosition    = manipArgs.Transform.Position;
            lastOrientation = manipArgs.Transform.Orientation;
            currentPosition = lastPosition;
            currentOrientation = lastOrientation;
            currentScale = lastScale = manipArgs.Transform.Scale;

            // Plain GizmoArgs only move, orient and rescale the gizmo; the sector, handles and
            // lines keep their current geometry.
            if(vcArgs is not RadialGizmoArgs ringArgs)
            {
                UpdateScreenScale(currentPosition);
                UpdateTransform();
                CalculateLocalAxes();
                UpdateComponents();
                OnVisualStateChanged();
                return;
            }

            // A scale of 20 by 10 gives semi-axes 10 and 5, the defaults.
            _bigSemiAxis = ringArgs.Transform.Scale.X / 2;
            _smallSemiAxis = ringArgs.Transform.Scale.Y / 2 ;

            _startAngle = ringArgs.StartAngle;
            _sweepAngle = ringArgs.SweepAngle;

            UpdateScreenScale(currentPosition);
            UpdateTransform();
            CalculateLocalAxes();
            UpdateComponents();
            OnVisualStateChanged();

            // Unlike the plain-args branch, every geometry buffer is rebuilt from the new
            // semi-axes and angles.
            UpdateEllipseGizmoComponent();
            UpdateStartAngleGizmoComponent();
            UpdateSweepAngleGizmoComponent();
            UpdateLines();
        }
        

        protected override void UpdateTransform()
        {
            Matrix4x4 rotation = Matrix4x4.CreateFromQuaternion(currentOrientation);
            Matrix4x4 translation = Matrix4x4.CreateTranslation(currentPosition);
            // Rotation and then translation in System.Numerics row-vector order, with no scale,
            // since each component gets its scale in UpdateComponents; Recalculate uses the
            // inverse to bring the cursor hit point into local coordinates.
            this.transform = rotation * translation;
            this.inverseTransform = transform.Inverse();
        }

        protected override void UpdateComponents()
        {
            // The sector takes only the screen Y scale, and the horizontal line only the screen X
            // scale, so its thickness is left as it was; the vertical line keeps its scale, and
            // the handles get the full screen scale.
            foreach (KeyValuePair<GizmoComponentEnum, GizmoComponent> gizmoComponent in gizmoComponents)
            {
                if (gizmoComponent.Key == GizmoComponentEnum.XY)
                {
                    // The first instance's scale is the base that the partial scale update starts
                    // from.
                    KeyValuePair<int, InstanceData> inst = gizmoComponent.Value.Instances.FirstOrDefault();
                    Vector3 oldInstScale = inst.Value.Scale;
                    Vector3 targetInstScale = new Vector3(oldInstScale.X, ScreenScale.Y, oldInstScale.Z);
                    gizmoComponent.Value.UpdateScale(targetInstScale);
                }
                else if(gizmoComponent.Key == GizmoComponentEnum.XZ)
                {
                    KeyValuePair<int, InstanceData> inst = gizmoComponent.Value.Instances.FirstOrDefault();
                    Vector3 oldInstScale = inst.Value.Scale;
                    Vector3 targetInstScale = new Vector3(ScreenScale.X, oldInstScale.Y, oldInstScale.Z);
                    gizmoComponent.Value.UpdateScale(targetInstScale);
                }
                else if(gizmoComponent.Key == GizmoComponentEnum.Z)
                {
                }
                else
                {
                    gizmoComponent.Value.UpdateScale(ScreenScale);
                }

                gizmoComponent.Value.UpdateParentOrientation(currentOrientation);
                gizmoComponent.Value.UpdateParentPosition(currentPosition);
            }
        }

        private void UpdateEllipseGizmoComponent()
        {
            // Rebuilds the whole sector buffer from the current angles, or adds the sector under
            // XY on the first call.
            if (gizmoComponents
                .TryGetValue(XY, out GizmoComponent? gizmoComponent))
            {
                (gizmoComponent, List<float>? buffer) = (gizmoComponent, GizmoEllipse());

                gizmoComponent.Update(buffer);
            }
            else
                gizmoComponents.Add(XY, new GizmoComponent(GizmoEllipse()));
        }

        private void UpdateStartAngleGizmoComponent()
        {
            if (gizmoComponents
                .TryGetValue(X, out GizmoComponent? gizmoComponent))
            {
                // Angles are stored in degrees and converted to radians; the handle sits on the
                // ellipse in the local z = 0 plane.
                Vector2 startAnglePosition = LCMath.GetEllipsePoint(_bigSemiAxis, _smallSemiAxis, LCMath.ToRadians(_startAngle));

                gizmoComponent.UpdatePosition(new Vector3(startAnglePosition, 0));
            }
            else
                gizmoComponents.Add(X, new GizmoComponent(GizmoCube3D(GizmoSettings.X3DGizmoAxisColor)));
        }

        private void UpdateSweepAngleGizmoComponent()
        {
            if (gizmoComponents
                .TryGetValue(Y, out GizmoComponent? gizmoComponent))
            {
                // The end handle sits at start plus sweep; for example, start 30 and sweep 90
                // place it at 120 degrees.
                Vector2 sweepAnglePosition = LCMath.GetEllipsePoint(_bigSemiAxis, _smallSemiAxis, LCMath.ToRadians(_startAngle + _sweepAngle));
                
                gizmoComponent.UpdatePosition(new Vector3(sweepAnglePosition, 0));
            }
            else
                gizmoComponents.Add(Y, new GizmoComponent(GizmoCube3D(GizmoSettings.Y3DGizmoAxisColor)));
        }

        private void UpdateLines()
        {
            if (gizmoComponents
                .TryGetValue(XZ, out GizmoComponent? gizmoComponent))
            {
                // The horizontal line spans x from minus to plus the big semi-axis (−10 to 10 by
                // default) with a thickness of 0.01.
                gizmoComponent.Update(DrawHorizontalLine((float)_bigSemiAxis, 0.01f, GizmoSettings.YellowGizmoColor));
            }
            else
            {
                gizmoComponents.Add(XZ, new GizmoComponent(DrawHorizontalLine((float)_bigSemiAxis, 0.01f, GizmoSettings.YellowGizmoColor)));
            }

            if (gizmoComponents
                .TryGetValue(Z, out GizmoComponent? gizmoComponent2))
            {
                // The vertical line spans y from minus to plus the small semi-axis (−5 to 5 by
                // default) with a thickness of 0.01.
                gizmoComponent2.Update(DrawVerticalLine((float)_smallSemiAxis, 0.01f, GizmoSettings.YellowGizmoColor));
            }
            else
            {
                gizmoComponents.Add(Z, new GizmoComponent(DrawVerticalLine((float)_smallSemiAxis, 0.01f, GizmoSettings.YellowGizmoColor)));
            }
        }

        /// <summary>
        /// Fills the sector as a triangle fan: lastPoint is never reassigned and stays at the
        /// origin, the ellipse center, while firstPoint holds the previous sample, so each triangle
        /// is (center, current, previous).
        /// </summary>
        private List<float> GizmoEllipse()
        {
            List<float> ellipseData = new List<float>();
            Vector2 firstPoint = Vector2.Zero;
            Vector2 lastPoint = Vector2.Zero;

            // Samples every 0.5 degrees, including the end angle; start 0 and sweep 360 give 721
            // samples and 720 triangles.
            for (float angle = _startAngle; angle <= _startAngle + _sweepAngle; angle += 0.5f)
            {
                Vector2 point = LCMath.GetEllipsePoint(_bigSemiAxis, _smallSemiAxis, LCMath.ToRadians(angle));

                // Skips the first sample, which has no previous point yet.
                if (firstPoint != Vector2.Zero)
                    BuildPrimitives.TriangleForGizmoShader(ellipseData, new Vector3(lastPoint, 0), new Vector3(point, 0), new Vector3(firstPoint, 0), GizmoSettings.Z3DGizmoAxisColor);

                firstPoint = point;
            }

            // A sweep under 0.5 degrees or a negative sweep yields no triangles, so one triangle
            // with repeated corners and no area is added and the buffer is not empty.
            if (ellipseData.Count == 0)
            {
                Vector2 point = LCMath.GetEllipsePoint(_bigSemiAxis, _smallSemiAxis, LCMath.ToRadians(_startAngle));

                BuildPrimitives.TriangleForGizmoShader(ellipseData, new Vector3(lastPoint, 0), new Vector3(point, 0), new Vector3(firstPoint, 0), GizmoSettings.Z3DGizmoAxisColor);
            }

            return ellipseData;
        }

        /// <summary>
        /// Edge length of a handle cube.
        /// </summary>
        protected static float componentSize = 0.5f;

        /// <summary>
        /// Outward normals of the six cube faces: ±Z, ±X, then ±Y.
        /// </summary>
        static readonly Vector3[] FaceNormals = new Vector3[]
            {
                new Vector3(0, 0, 1),
                new Vector3(0, 0, -1),
                new Vector3(1, 0, 0),
                new Vector3(-1, 0, 0),
                new Vector3(0, 1, 0),
                new Vector3(0, -1, 0),
            };

        /// <summary>
        /// Builds a cube with edge componentSize, centered on the local origin, as 12 triangles in
        /// the given color.
        /// </summary>
        private static List<float> GizmoCube3D(Vector4 color)
        {
            var data = new List<float>();

            Vector3[] vertices = new Vector3[24];
            float CubeSize = componentSize / 2f;

            int vi = 0;
            for (int i = 0; i < 6; i++)
            {
                Vector3 normal = FaceNormals[i];
                // Faces with a Y normal use Z as up, because the cross product of two parallel
                // vectors is zero and would collapse the face.
                Vector3 up = (i < 4) ? Vector3.UnitY : Vector3.UnitZ;
                Vector3 right = Vector3.Cross(normal, up);
                Vector3 backToFront = Vector3.Cross(normal, right);

                // For the +Z face, right is (−1,0,0) and backToFront is (0,−1,0), so this corner
                // is (0.25, 0.25, 0.25).
                vertices[vi++] = (normal - right - backToFront) * CubeSize;
                vertices[vi++] = (normal - right + backToFront) * CubeSize;
                vertices[vi++] = (normal + right + backToFront) * CubeSize;
                vertices[vi++] = (normal + right - backToFront) * CubeSize;
            }


            for (int i = 0; i < 6; i++)
            {
                int faceBase = i * 4;

                // Each face quad is split along its diagonal from corner 0 to corner 2.
                BuildPrimitives.TriangleForGizmoShader(data, vertices[faceBase + 0], vertices[faceBase + 1], vertices[faceBase + 2], color);

                BuildPrimitives.TriangleForGizmoShader(data, vertices[faceBase + 0], vertices[faceBase + 2], vertices[faceBase + 3], color);
            }

            return data;
        }

        /// <summary>
        /// A rectangle of 2·length by width, centered on the origin along local X, made of two
        /// triangles.
        /// </summary>
        private static List<float> DrawHorizontalLine(float length, float width, Vector4 color)
        {
            var data = new List<float>();

            List<Vector3> vertices = new List<Vector3>();
            vertices.Add(new Vector3(length, -width / 2, 0));
            vertices.Add(new Vector3(length, width / 2, 0));
            vertices.Add(new Vector3(-length, width / 2, 0));
            vertices.Add(new Vector3(-length, -width / 2, 0));

            BuildPrimitives.TriangleForGizmoShader(data, vertices[0], vertices[1], vertices[2], color);
            BuildPrimitives.TriangleForGizmoShader(data, vertices[2], vertices[3], vertices[0], color);

            return data;
        }

        /// <summary>
        /// A rectangle of width by 2·length, centered on the origin along local Y, made of two
        /// triangles.
        /// </summary>
        private static List<float> DrawVerticalLine(float length, float width, Vector4 color)
        {
            var data = new List<float>();

            List<Vector3> vertices = new List<Vector3>();
            vertices.Add(new Vector3(- width / 2f, -length, 0));
            vertices.Add(new Vector3(width / 2f, -length, 0));
            vertices.Add(new Vector3(width / 2f, length, 0));
            vertices.Add(new Vector3(-width / 2f, length, 0));

            BuildPrimitives.TriangleForGizmoShader(data, vertices[0], vertices[1], vertices[2], color);
            BuildPrimitives.TriangleForGizmoShader(data, vertices[2], vertices[3], vertices[0], color);

            return data;
        }

        protected override void Recalculate()
        {
            // Brings the hit point on the ellipse plane into local coordinates, where the ellipse
            // lies at z = 0.
            Vector3 point = Vector3.Transform(currentIntersectionPosition, inverseTransform);

            Vector3 startAngleprojectedPoint;

            // The start handle measures from the angle-0 point, so delta becomes the absolute
            // start angle; any other component measures from the current start, so delta is the
            // sweep.
            if (currentIntersectedComponent == X)
                startAngleprojectedPoint = new Vector3(LCMath.GetEllipsePoint(_bigSemiAxis, _smallSemiAxis, 0), 0);
            else
                startAngleprojectedPoint = new Vector3(LCMath.GetEllipsePoint(_bigSemiAxis, _smallSemiAxis, LCMath.ToRadians(_startAngle)), 0);

            float delta = LCMath.GetAngle(new Vector2(startAngleprojectedPoint.X, startAngleprojectedPoint.Y), new Vector2(point.X, point.Y));

            // Maps a negative result into 0..2π radians, which becomes 0..360 after conversion to
            // degrees.
            if (delta < 0) delta = (float)(2.0 * Math.PI) + delta;

            delta = LCMath.ToDegrees(delta);
            
            // Moving the start keeps the end fixed. With start 30 and sweep 90 (end 120), a drag
            // to 50 gives a difference of 20 and sweep 70, so the end stays 120. A drag to 350
            // gives sweep −230, which wraps to 130, and the end 480 is again 120.
            if(currentIntersectedComponent == X)
            {
                float currentStartAngle = _startAngle;
                _startAngle = delta;

                float difAngle = _startAngle - currentStartAngle;
                _sweepAngle -= difAngle; // If we change the start angle, we need to change the swip angle

                _sweepAngle = CheckAngle(_sweepAngle);

                UpdateEllipseGizmoComponent();
                UpdateStartAngleGizmoComponent();
                UpdateSweepAngleGizmoComponent();
                UpdateLines();

            }

            else if(currentIntersectedComponent == Y)
            {
                // Only the sweep changes, so the start handle is not moved.
                _sweepAngle = delta;
                _sweepAngle = CheckAngle(_sweepAngle);

                UpdateEllipseGizmoComponent();
                UpdateSweepAngleGizmoComponent();
                UpdateLines();
            }

            // Raised for every component, including the sector and the lines, where the angles
            // stay unchanged.
            AngleGizmoChanged?.Invoke(this, new AngleGizmoChangedEventArgs(_startAngle, _sweepAngle));
        }

        /// <summary>
        /// Adds 360 once to a negative angle (−230 → 130) and subtracts 360 from a value above 360
        /// until it is at most 360 (480 → 120); exactly 360 is kept, so a full ellipse stays full.
        /// </summary>
        private float CheckAngle(float angle)
        {
            float angleToCheck = angle;

            if(angle < 0)
            {
                angleToCheck = 360 + angle;
            }
            else if(angleToCheck > 360)
            {
                while(angleToCheck > 360)
                    angleToCheck -= 360;
            }

            return angleToCheck;
        }

        protected override Plane GetIntersectionPlane(Vector3 pointInPlane, GizmoComponentEnum intersectedComponent, Vector3 eyePos)
        {
            // Always the local z = 0 plane through the given point, which holds the ellipse,
            // whatever component is hit and wherever the eye is.
            return AlbeDor.Mathematics.Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localZAxis);
        }
        #endregion
    }
}
