/*
 * Builds a flat aiming-point marker mesh and registers it as the gizmo's XFar component. The mesh
 * is a small central disc, four bars set off from it by a gap, and a larger disc drawn with alpha
 * 0. The mouse handlers report the screen location through AttachAimingPointChanged in three
 * cases: a press or release lands on that component, or the mouse moves while the gizmo is
 * captured and is either over the marker or in the Changing state. Each release while captured
 * flips CurrentState between Idle and Changing. The base release handling runs only once the state
 * is back to Idle.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
    public class AimingPointGizmo : BaseGizmo {
        private const float _translateGizmoMargin = 0.42499998f;
        /// <summary>
        /// Outer diameter of the marker: the bars run out to half of it (0.325), and the invisible
        /// disc uses it in full.
        /// </summary>
        private const float _aimingPointSize = 0.65f;

        /// <summary>
        /// Idle is the rest state. Changing is entered by a captured left-button release or by
        /// ActivateGizmoAimingPoint, and while it lasts captured mouse moves are routed to
        /// AttachAimingPointChanged.
        /// </summary>
        public enum States { Idle, Changing }
        private States _currentState;

        public event Action<Vector2> AttachAimingPointChanged;
        public event Action CurrentStateChanged;

        public AimingPointGizmo() {
            Type = ManipulationTypes.AimingPoint;
            _currentState = States.Idle;
            BuildAimingPointGizmo();
        }

        public States CurrentState {
            get => _currentState;
            set {
                // CurrentStateChanged is raised only on a real transition; assigning the current
                // value does nothing.
                if (_currentState == value) {
                    return;
                }

                _currentState = value;
                CurrentStateChanged?.Invoke();
            }
        }

        public override VCLAlpha Alpha => VCLAlpha.AimingPointGizmo;

        private void BuildAimingPointGizmo() {
            // All of the marker's geometry goes into the XFar component, which is the component
            // every mouse handler here tests for.
            BuildGizmoComponent(GizmoComponentEnum.XFar, GizmoAimingPoint(GizmoSettings.X3DGizmoAxisColor ));
            SetTransparent(true);
        }

        private List<float> GizmoAimingPoint(Vector4 color) {
            var vertexBuffer = new List<float>();

            // Diameter of the central solid disc (0.2); DrawLines also uses it to size the bars
            // and the gap around the disc.
            float thickness = 0.2f;
            CreateCircle(color, vertexBuffer, thickness);

            DrawLines(color, vertexBuffer, _aimingPointSize, thickness);

            // The last disc repeats the color with alpha 0 over the full 0.65 diameter, so the
            // mesh covers the whole marker, including the gaps between the bars.
            Vector4 transparentColor = color;
            transparentColor.W = 0;
            CreateCircle(transparentColor,vertexBuffer, _aimingPointSize);
            return vertexBuffer;
        }

        /// <summary>
        /// Emits a filled disc as a triangle fan around the origin. There are 361 samples at
        /// 1-degree steps from 0 to 360 inclusive; each sample is paired with the previous one,
        /// giving 360 triangles that close the ring.
        /// </summary>
        private static void CreateCircle(Vector4 color, List<float> vertexBuffer, float diameter) {
            var previousScreenPoint = Vector3.Zero;
            var currentScreenPoint = Vector3.Zero;

            var radius = diameter/2f;

            // The 90-degree turn about X moves the circle from the XY plane into the XZ plane.
            // DrawLines applies the same matrix, so the bars stay coplanar with the discs.
            var rotationMatrix = Matrix4x4.CreateFromAxisAngle(Vector3.UnitX, (float)Math.PI / 2f);
            for (var i = 0f; i <= 360f; i+=1f) {
                var circlePoint = LCMath.GetEllipsePoint(radius, radius, LCMath.ToRadians(i));
                currentScreenPoint = new Vector3(circlePoint, 0);
            
                var rotatedPoint = Vector4.Transform(currentScreenPoint, rotationMatrix);
                currentScreenPoint = new Vector3(rotatedPoint.X, rotatedPoint.Y, rotatedPoint.Z);
                
                // previousScreenPoint starts at zero, so the first sample only seeds it and emits
                // no triangle.
                if (previousScreenPoint != Vector3.Zero) {
                    BuildPrimitives.TriangleForGizmoShader(vertexBuffer, Vector3.Zero,
                        currentScreenPoint, previousScreenPoint, color);
                }

                previousScreenPoint = currentScreenPoint;
            }
        }

        /// <summary>
        /// Adds four bars, each a quad of two triangles, on the -X, +X, +Y and -Y sides before
        /// rotation. With pointSize 0.2 and diameter 0.65, each bar starts at left = 0.05 + 0.1 =
        /// 0.15, which leaves a 0.05 gap past the disc radius of 0.1. Each bar ends at 0.325 and is
        /// 2 * (0.1 / 2) = 0.1 wide.
        /// </summary>
        private static void DrawLines(Vector4 color, List<float> vertexBuffer, float aimingPointDiameter, float pointSize) {
            float halfOfOpeningSpace = 0.05f;
            float aimingPointHalfSize = pointSize / 2;
            float left = halfOfOpeningSpace + pointSize/2;

            var rotationMatrix = Matrix4x4.CreateFromAxisAngle(Vector3.UnitX, (float)Math.PI / 2f);
            
            // Corners go around the quad in order, so triangles (0,1,2) and (2,3,0) tile it.
            List<Vector3> rotatedPoints = new List<Vector3> { 
                new Vector3(-left, -aimingPointHalfSize/2, 0), 
                new Vector3(-left, aimingPointHalfSize/2, 0), 
                new Vector3(-aimingPointDiameter/2, aimingPointHalfSize/2, 0), 
                new Vector3(-aimingPointDiameter/2, -aimingPointHalfSize/2, 0)  
            };
            for (int i = 0; i < rotatedPoints.Count; i++) {
                rotatedPoints[i] = Vector3.Transform(rotatedPoints[i], rotationMatrix);
            }
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, rotatedPoints[0], rotatedPoints[1], rotatedPoints[2], color);
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, rotatedPoints[2], rotatedPoints[3], rotatedPoints[0], color);
            
            
            rotatedPoints = new List<Vector3>();
            rotatedPoints.Add( new Vector3(left, aimingPointHalfSize/2, 0) );
            rotatedPoints.Add( new Vector3(left, -aimingPointHalfSize/2, 0) );
            rotatedPoints.Add( new Vector3(aimingPointDiameter/2, -aimingPointHalfSize/2, 0) );
            rotatedPoints.Add( new Vector3(aimingPointDiameter/2, aimingPointHalfSize/2, 0) );

            for (int i = 0; i < rotatedPoints.Count; i++) {
                rotatedPoints[i] = Vector3.Transform(rotatedPoints[i], rotationMatrix);
            }
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, rotatedPoints[0], rotatedPoints[1], rotatedPoints[2], color);
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, rotatedPoints[2], rotatedPoints[3], rotatedPoints[0], color);
            
            
            // The vertical bars swap the roles of x and y: x spans the bar width, and y runs from
            // left out to the outer radius.
            rotatedPoints = new List<Vector3>();
            rotatedPoints.Add( new Vector3(aimingPointHalfSize/2, left, 0) );
            rotatedPoints.Add( new Vector3(aimingPointHalfSize/2, aimingPointDiameter/2, 0) );
            rotatedPoints.Add( new Vector3(-aimingPointHalfSize/2, aimingPointDiameter/2, 0) );
            rotatedPoints.Add( new Vector3(-aimingPointHalfSize/2, left, 0) );

            for (int i = 0; i < rotatedPoints.Count; i++) {
                rotatedPoints[i] = Vector3.Transform(rotatedPoints[i], rotationMatrix);
            }
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, rotatedPoints[0], rotatedPoints[1], rotatedPoints[2], color);
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, rotatedPoints[2], rotatedPoints[3], rotatedPoints[0], color);
            
            
            rotatedPoints = new List<Vector3>();
            rotatedPoints.Add( new Vector3(aimingPointHalfSize/2, -left, 0) );
            rotatedPoints.Add( new Vector3(aimingPointHalfSize/2, -aimingPointDiameter/2, 0) );
            rotatedPoints.Add( new Vector3(-aimingPointHalfSize/2, -aimingPointDiameter/2, 0) );
            rotatedPoints.Add( new Vector3(-aimingPointHalfSize/2, -left, 0) );

            for (int i = 0; i < rotatedPoints.Count; i++) {
                rotatedPoints[i] = Vector3.Transform(rotatedPoints[i], rotationMatrix);
            }
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, rotatedPoints[0], rotatedPoints[1], rotatedPoints[2], color);
            BuildPrimitives.TriangleForGizmoShader(vertexBuffer, rotatedPoints[2], rotatedPoints[3], rotatedPoints[0], color);
        }

        protected override void Recalculate() {

        }

        /// <summary>
        /// Returns the drag plane through pointInPlane. For a single axis it picks one of the two
        /// local planes containing that axis: if |cos| between the view ray and plane1's normal is
        /// below 0.5 (angle over 60 degrees), plane1 is too edge-on and plane2 is used. For X,
        /// looking straight along localY gives a dot product with localZ of 0, so the plane with
        /// normal localY is returned. Two-axis components use the plane they span, and XFar uses
        /// the local XY plane.
        /// </summary>
        protected override System.Numerics.Plane GetIntersectionPlane(Vector3 pointInPlane, GizmoComponentEnum intersectedComponent, Vector3 eyePos) {
            Vector3 direction = Vector3.Normalize(pointInPlane - eyePos);
            switch (intersectedComponent) {
                case GizmoComponentEnum.X: {
                    var plane1Normal = localZAxis;
                    var plane2Normal = localYAxis;

                    if (Math.Abs(Vector3.Dot(direction, plane1Normal)) < 0.5)  
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, plane2Normal);
                    else
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, plane1Normal);
                }
                case GizmoComponentEnum.Y: {
                    var plane1Normal = localZAxis;
                    var plane2Normal = localXAxis;

                    if (Math.Abs(Vector3.Dot(direction, plane1Normal)) < 0.5)  
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, plane2Normal);
                    else
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, plane1Normal);
                }
                case GizmoComponentEnum.Z:{
                    var plane1Normal = localYAxis; 
                    var plane2Normal = localXAxis; 

                    if (Math.Abs(Vector3.Dot(direction, plane1Normal)) < 0.5) 
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, plane2Normal);
                    else
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, plane1Normal);
                }
                
                case GizmoComponentEnum.XY:
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localZAxis);
                    
                case GizmoComponentEnum.YZ:
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localXAxis);
                    
                case GizmoComponentEnum.XZ:
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localYAxis);

                case GizmoComponentEnum.XFar:
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localZAxis);

                // Any other component value is rejected with an exception.
                default:
                    throw new Exception("Unknown gizmo component provided!");
            }
            
        }

        /// <summary>
        /// A press on the marker reports its location before CaptureLogic runs. The return value
        /// tells the caller whether the gizmo holds the capture.
        /// </summary>
        protected override bool OnLeftBtnDown(InputEventsArgs args) {
            if (GetIntersectedComponent(args.Location) == GizmoComponentEnum.XFar) {
                AttachAimingPointChanged?.Invoke(args.Location);
            }
            CaptureLogic(args);
            return captured;
        }

        protected override void OnLeftBtnUp(InputEventsArgs args) {
            if (GetIntersectedComponent(args.Location) == GizmoComponentEnum.XFar) {
                AttachAimingPointChanged?.Invoke(args.Location);
            }
            // Each release while captured toggles the state: Idle becomes Changing on the first
            // click, and Changing becomes Idle on the next.
            if (captured) {
                CurrentState = CurrentState == States.Changing ? States.Idle : States.Changing;
            }

            // While in Changing the base release handling is skipped, so it is put off until the
            // click that returns to Idle.
            if (CurrentState == States.Idle) {
                base.OnLeftBtnUp(args);
            }
        }

        protected override void OnMouseMove(InputEventsArgs args) {
            // While captured, moves over the marker, or any moves in the Changing state, are
            // reported and kept from the base move handling. All other moves fall through to the
            // base.
            if (GetIntersectedComponent(args.Location) == GizmoComponentEnum.XFar || CurrentState == States.Changing) {
                if (captured) {
                    AttachAimingPointChanged?.Invoke(args.Location);
                    return;
                }
            }

            base.OnMouseMove(args);
        }

        /// <summary>
        /// Starts an aiming session from code without a press. It marks the gizmo captured and
        /// Changing, with XFar highlighted and intersected. After this, moves report locations, and
        /// the next captured release returns the state to Idle.
        /// </summary>
        public void ActivateGizmoAimingPoint() {
            captured = true;
            CurrentState = States.Changing;
            currentHighlightedComponent = GizmoComponentEnum.XFar;
            currentIntersectedComponent = GizmoComponentEnum.XFar;
        }

        protected override bool IsMouseLocationChanged(Vector2 currentMouseLocation) {
            // Due to the impossibility of extremely accurate re-calculation of the projected point,
            // we have to assume the mouse location has changed for any drag case.
            return true;
        }
    }
}
