/*
 * Implements a first-person camera: turning swings the target around a fixed eye, and moving
 * shifts eye and target together along the camera's side or up direction, so the view direction
 * stays the same. Each operation builds a new Look from the input with its up vector normalized,
 * except that a refused rotation returns the input look. MoveUp and MoveAside pick one of three
 * speed models: constant speed in game mode 0, distance-scaled speed in any other game mode, and a
 * panoraming-controller delta outside game mode. The distance-scaled paths store _runLength, which
 * the controller path later passes to GetDelta.
 */
using System;
using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities.Enums;
using static AlbeDor.Mathematics.LCMath;
using static AlbeDor.Mathematics.Direction;

namespace AlbeDor.Engine3D.CameraManagement.Cameras;

#nullable enable

public class Camera3DFps : Camera3D
{
        public Camera3DFps(CameraProjectionType projectionType, CameraViewType viewType, Look defaultLook, CameraConfig config = default)
         : base(CameraTypes.Camera3DFps, projectionType, viewType, defaultLook, config)
        {
        }

        /// <summary>
        /// The panoraming controller sees the look on both sides of the change. The plane distance
        /// is updated from CurrentLook before base.SetCurrentLook(look) runs, and the plane itself
        /// is updated after it, so keep this order.
        /// </summary>
        public override void SetCurrentLook(Look look)
        {
                _panoramingController.UpdatePanoramingPlaneDistance(CurrentLook);
                base.SetCurrentLook(look);
                _panoramingController.UpdatePanoramingPlane(CurrentLook);
        }

        /// <summary>
        /// Turns the offset to - from about axis by degrees (passed through ToRadians), then adds
        /// from back, so the eye stays put and the eye-to-target distance is kept. If
        /// Locked(viewDir, up) is true the input look is returned unchanged. Example: from at the
        /// origin, to at (1,0,0) and a quarter turn about (0,0,1) put to at (0,1,0).
        /// </summary>
        private Look RotateAroundAxis(Look inputLook, float degrees, Vector3 axis)
        {
                var adjustedFOV = ToRadians(degrees);
                var rotationMatrix = Matrix4x4.CreateFromAxisAngle(axis, adjustedFOV);

                var from = inputLook.From;
                var to = inputLook.To;

                var up = Vector3.Normalize(inputLook.Up);

                to = Vector3.Transform(to - from, rotationMatrix) + from;

                var viewDir = Vector3.Normalize(to - from);
                if (Locked(viewDir, up))
                        return inputLook;

                return new(from, to, up, inputLook.ClipSize);
        }

        protected override Look TurnLeft(Look inputLook, float degrees)
        {
                return RotateAroundAxis(inputLook, degrees, inputLook.Up);
        }

        /// <summary>
        /// Pitches about the side axis up × forward.
        /// </summary>
        protected override Look TurnUp(Look inputLook, float degrees)
        {
                // The sign flip makes a positive angle lift the target. With up (0,0,1) and
                // forward (1,0,0) the axis is (0,1,0), and the negated turn moves the target
                // toward +Z.
                degrees = -degrees;

                var from = inputLook.From;
                var to = inputLook.To;

                var up = Vector3.Normalize(inputLook.Up);

                var forward = Vector3.Normalize(to - from);
                var xDir = Vector3.Normalize(Vector3.Cross(up, forward));

                return RotateAroundAxis(inputLook, degrees, xDir);
        }

        protected override Look MoveUp
        (
                Look inputLook,
                float dy, float dt,
                Vector2 currentMousePosition
	)
        {
                // Mode 0 moves at constant speed, while mode 1 and any other number fall to the
                // distance-scaled speed. Outside game mode the controller path runs, and it needs
                // the mouse position.
                if (IsGameModeOn)
                {
                        switch (GameModeParameters.GameModeNumber)
                        {
                                case 0:
                                        return MoveUpConstantSpeedGameMode(inputLook, dy, dt);
                                case 1:
                                default:
                                        return MoveUpVariableSpeedGameMode(inputLook, dy, dt);
                        }
                }

                return MoveUpVariableSpeed(inputLook, dy, dt, currentMousePosition);
        }

        private static Look MoveUpConstantSpeedGameMode(Look inputLook, float dy, float dt)
        {
                var from = inputLook.From;
                var to = inputLook.To;

                var up = Vector3.Normalize(inputLook.Up);

                var forward = Vector3.Normalize(to - from);
                var xDir = Vector3.Normalize(Vector3.Cross(up, forward));
                // zDir is the camera's true up, perpendicular to forward even when inputLook.Up is
                // not. With a level forward it equals the normalized up.
                var zDir = Vector3.Normalize(Vector3.Cross(forward, xDir));

                // Eye and target shift by the same vector. Speed is dy units per second, so dy 2
                // and dt 0.5 move 1 unit.
                from += zDir * dy * dt;
                to += zDir * dy * dt;

                return new(from, to, up, inputLook.ClipSize);
        }

        private Look MoveUpVariableSpeedGameMode(Look inputLook, float dy, float dt)
        {
                var from = inputLook.From;
                var to = inputLook.To;

                var up = Vector3.Normalize(inputLook.Up);

                var forward = Vector3.Normalize(to - from);
                var xDir = Vector3.Normalize(Vector3.Cross(up, forward));
                var zDir = Vector3.Normalize(Vector3.Cross(forward, xDir));

                // A set SelectionTarget overrides Target as the point whose distance sets the
                // speed.
                var toTarget = Target - from;
                if (SelectionTarget != null)
                {
                        toTarget = SelectionTarget.Value - from;
                }
                // The controller paths read this shared value as their run length.
                _runLength = toTarget.Length();
                // Only the sign of dy counts. With the target 20 units away and dt 0.05, a
                // positive dy moves 1.000001. A dy of 0 still moves 1e-06, because the constant is
                // added after the sign.
                var delta = _runLength * Math.Sign(dy) * dt + 1e-06f;

                from += zDir * delta;
                to += zDir * delta;

                return new(from, to, up, inputLook.ClipSize);
        }

        private Look MoveUpVariableSpeed
        (	
                Look inputLook,
                float dy, float dt,
                Vector2 currentMousePosition
	) 
        {
                var from = inputLook.From;
                var to = inputLook.To;

                var up = Vector3.Normalize(inputLook.Up);

                var forward = Vector3.Normalize(to - from);
                var xDir = Vector3.Normalize(Vector3.Cross(up, forward));
                var zDir = Vector3.Normalize(Vector3.Cross(forward, xDir));

                // Stores the pick ray under the mouse, then lets the controller turn it, dy, dt,
                // the eye and the last _runLength into a distance along zDir. _view is passed by
                // reference.
                _currentPickRay = GetPickRay(currentMousePosition);
                var delta = _panoramingController.GetDelta
                (
                        _currentPickRay,
                        dy, dt,
                        from,
                        _runLength,
                        ref _view,
                        Y
                );

                from += zDir * delta;
                to += zDir * delta;

                return new(from, to, up, inputLook.ClipSize);
        }

        protected override Look MoveAside
        (	
                Look inputLook,
                float dx, float dt,
                Vector2 currentMousePosition
	)
        {
                // Same dispatch as MoveUp, applied along the sideways axis.
                if (IsGameModeOn)
                {
                        switch (GameModeParameters.GameModeNumber)
                        {
                                case 0:
                                        return MoveAsideConstantSpeedGameMode(inputLook, dx, dt);
                                case 1:
                                default:
                                        return MoveAsideVariableSpeedGameMode(inputLook, dx, dt);
                        }
                }

                return MoveAsideVariableSpeed(inputLook, dx, dt, currentMousePosition);
        }

        private Look MoveAsideConstantSpeedGameMode(Look inputLook, float dx, float dt)
        {
                var from = inputLook.From;
                var to = inputLook.To;

                var up = Vector3.Normalize(inputLook.Up);

                var forward = Vector3.Normalize(to - from);
                var xDir = Vector3.Normalize(Vector3.Cross(up, forward));

                // Sideways shift along up × forward: dx 4 and dt 0.25 move both points 1 unit.
                from += xDir * dx * dt;
                to += xDir * dx * dt;

                return new(from, to, up, inputLook.ClipSize);
        }

        private Look MoveAsideVariableSpeedGameMode(Look inputLook, float dx, float dt)
        {
                var from = inputLook.From;
                var to = inputLook.To;

                var up = Vector3.Normalize(inputLook.Up);

                var forward = Vector3.Normalize(to - from);
                var xDir = Vector3.Normalize(Vector3.Cross(up, forward));

                var toTarget = Target - from;
                if (SelectionTarget != null)
                {
                        toTarget = SelectionTarget.Value - from;
                }
                // Overwrites the shared _runLength exactly as the upward game-mode variant does.
                _runLength = toTarget.Length();
                var delta = _runLength * Math.Sign(dx) * dt + 1e-06f;

                from += xDir * delta;
                to += xDir * delta;

                return new(from, to, up, inputLook.ClipSize);
        }

        private Look MoveAsideVariableSpeed
        (	
                Look inputLook,
                float dx, float dt,
                Vector2 currentMousePosition
	)
        {
                var from = inputLook.From;
                var to = inputLook.To;

                var up = Vector3.Normalize(inputLook.Up);

                var forward = Vector3.Normalize(to - from);
                var xDir = Vector3.Normalize(Vector3.Cross(up, forward));

                _currentPickRay = GetPickRay(currentMousePosition);
                // Same controller call as the upward path, passing X where that one passes Y, and
                // applied along xDir.
                var delta = _panoramingController.GetDelta
                (
                        _currentPickRay,
                        dx, dt,
                        from,
                        _runLength,
                        ref _view,
                        X
                );

                from += xDir * delta;
                to += xDir * delta;

                return new(from, to, up, inputLook.ClipSize);
        }
}
