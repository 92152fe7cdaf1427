/*
 * Owns eight cameras and routes every query, look change, input event and viewport update to
 * whichever one is current: a first-person 3D camera, an orbiting 3D camera, and six orthographic
 * 2D views. SetType, ChangeCameraState and SetCameraToDefault switch the current camera. When any
 * of them actually switches, it finishes with UpdateCurrentCamera, which re-applies the stored
 * viewport and rebinds the magnificator to the new camera. OnInputEvent may first switch the
 * orbiting camera to first-person, then asks the game-mode controller whether game mode is on,
 * forwards the signal to the camera and feeds the hold-button monitor. The hold-button monitor's
 * callbacks start or stop the magnificator. When the magnificator completes, a first-person camera
 * is switched to the orbiting one.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.CameraManagement.Cameras;
using AlbeDor.Engine3D.CameraManagement.FlyingCamera;
using AlbeDor.Engine3D.Entities.Enums;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.CameraManagement
{
    public class CameraManager
    {
        /// <summary>
        /// Each camera gets its own CameraConfig instance; SetCameraFeatures later gives all eight
        /// the same config value.
        /// </summary>
        private readonly Camera3DFps _camera3DFps = new Camera3DFps(
            CameraProjectionType.Perspective,
            CameraViewType.Free,
            CameraSettings.Default3DLook, new CameraConfig()
        );

        /// <summary>
        /// Starts from the same default 3D look as the first-person camera.
        /// </summary>
        private readonly Camera3DCrystalBall _camera3DCrystalBall = new Camera3DCrystalBall(
            CameraProjectionType.Perspective,
            CameraViewType.Free,
            CameraSettings.Default3DLook, new CameraConfig()
        );

        /// <summary>
        /// The six 2D cameras differ only in view type and default look; ChangeCameraState picks
        /// among them by CameraViewType.
        /// </summary>
        private readonly Camera2D _camera2DTop = new Camera2D(
            CameraProjectionType.Ortho,
            CameraViewType.Top,
            CameraSettings.Default2DTopLook, new CameraConfig()
        );

        private readonly Camera2D _camera2DBottom = new Camera2D(
            CameraProjectionType.Ortho,
            CameraViewType.Bottom,
            CameraSettings.Default2DBottomLook, new CameraConfig()
        );

        private readonly Camera2D _camera2DLeft = new Camera2D(
            CameraProjectionType.Ortho,
            CameraViewType.Left,
            CameraSettings.Default2DLeftLook, new CameraConfig()
        );

        private readonly Camera2D _camera2DRight = new Camera2D(
            CameraProjectionType.Ortho,
            CameraViewType.Right,
            CameraSettings.Default2DRightLook, new CameraConfig()
        );

        private readonly Camera2D _camera2DFront = new Camera2D(
            CameraProjectionType.Ortho,
            CameraViewType.Front,
            CameraSettings.Default2DFrontLook, new CameraConfig()
        );

        private readonly Camera2D _camera2DBack = new Camera2D(
            CameraProjectionType.Ortho,
            CameraViewType.Back,
            CameraSettings.Default2DBackLook, new CameraConfig()
        );

        /// <summary>
        /// Filled once in the constructor with all eight cameras and used for broadcasts (input
        /// flag, config) and event forwarding; _currentCamera is always assigned from one of these
        /// same fields.
        /// </summary>
        private readonly List<BaseCamera> _cameras = [];

        private readonly HoldButtonMonitor _holdButtonMonitor;
        private readonly Magnificator _magnificator;
        /// <summary>
        /// The camera that every delegating member acts on; only the switch methods reassign it.
        /// </summary>
        private BaseCamera _currentCamera;
        /// <summary>
        /// Set to false on each OnInputEvent that passes the ReceiveInput check, and can only
        /// become true while a Free (3D) view is current.
        /// </summary>
        public bool IsGameModeOn { get; private set; }

        private Camera3D _currentCamera3D;
        /// <summary>
        /// Fixed to the top view, so SetType's transitions into 2D always land on the top camera,
        /// whichever 2D view was used last.
        /// </summary>
        private readonly Camera2D _currentCamera2D;

        /// <summary>
        /// When true, OnInputEvent passes every event's args to the hold-button monitor after the
        /// camera has handled it.
        /// </summary>
        private bool _middleButtonMagnification = true;

        /// <summary>
        /// Result of the last GetBestLook(box, ...) call; starts as the first-person default look
        /// and is what the parameterless GetBestLook returns.
        /// </summary>
        private Look _bestLook;

        /// <summary>
        /// Raised when any of the eight cameras raises its own CameraChanged, not only the current
        /// one.
        /// </summary>
        public Action CameraChanged = () => { };

        private readonly GameModeController _gameModeController;
        private readonly FlyingCam _flyingCam;

        /// <summary>
        /// Stored so UpdateCurrentCamera can give a newly current camera the same viewport; until
        /// the setters run both are Vector2.Zero.
        /// </summary>
        private Vector2 _viewportOrigin;
        private Vector2 _viewportSize;

        public CameraManager()
        {
            _cameras.AddRange([_camera3DFps, _camera3DCrystalBall, 
                _camera2DTop, _camera2DLeft, _camera2DFront, 
                    _camera2DBottom, _camera2DRight, _camera2DBack]);

            // The lambda reads the CameraChanged field each time it fires, so handlers assigned or
            // replaced after construction still receive camera events.
            foreach (var camera in _cameras)
                camera.CameraChanged += () => CameraChanged();

            _currentCamera3D = _camera3DFps;
            _currentCamera2D = _camera2DTop;  
            _currentCamera = _camera3DFps;

            _holdButtonMonitor = new HoldButtonMonitor(InputEventType.MouseMove, StartMagnificator, CancelMagnificator);

            _magnificator = new Magnificator(_currentCamera);
            _bestLook = _currentCamera.DefaultLook;

            // The controller is built around the first-person camera, current at this point; later
            // switches do not hand it a different camera.
            _gameModeController = new GameModeController(_currentCamera);
            _flyingCam = new FlyingCam();
        }
        
        /// <summary>
        /// Only the six orthographic cameras are Camera2D instances here, so this is true for any
        /// of the 2D views.
        /// </summary>
        public bool Is2DMode() => _currentCamera is Camera2D;

        public Ray GetPickRay(Vector2 mousePosition) => 
            _currentCamera.GetPickRay(mousePosition);

        public Ray GetCurrentPickRay() => _currentCamera.GetCurrentPickRay();
      
        public void SetCameraHit(CameraHit hit) => _currentCamera.SetHit(hit);
        
        public CameraTypes GetCameraType() => _currentCamera.Type;

        /// <summary>
        /// The current type is read first because SetType dispatches on the (old, new) pair;
        /// requesting the type already active does nothing.
        /// </summary>
        public void SetCameraType(CameraTypes cameraType)
        {
            var oldType = _currentCamera.Type;
            SetType(oldType, cameraType);
        }

        public CameraProjectionType GetProjectionType() => _currentCamera.ProjectionType;
        public CameraViewType GetViewType() => _currentCamera.ViewType;

        public Matrix4x4 GetView() => _currentCamera.GetView();

        public Matrix4x4 GetProj() => _currentCamera.GetProj();

        public Matrix4x4 GetViewProj() => _currentCamera.GetViewProj();
        
        public void SetViewProj(Matrix4x4 viewProj) => _currentCamera.SetViewProj(viewProj);

        public Frustum GetBoundingFrustum() => _currentCamera.BoundingFrustum;

        public Look GetCurrentLook() => _currentCamera.CurrentLook;

        public void SetCurrentLook(Look newLook) => _currentCamera.SetCurrentLook(newLook);

        public Vector3 GetCurrentCameraLookFrom() => _currentCamera.GetCurrentLookFrom();
        
        public Vector3 GetCurrentCameraActualPosition() => _currentCamera.GetActualPosition();

        /// <summary>
        /// The look is read, edited and passed back through SetCurrentLook so the camera's setter
        /// runs; SetCurrentTo, SetCurrentUp and both SetLook overloads follow the same pattern.
        /// </summary>
        public void SetCurrentFrom(Vector3 newFrom) 
        {
            var look = _currentCamera.CurrentLook;
            look.From = newFrom;
            _currentCamera.SetCurrentLook(look);
        }

        public Vector3 GetCurrentTo() => _currentCamera.CurrentLook.To;

        public void SetCurrentTo(Vector3 newTo)
        {
            var look = _currentCamera.CurrentLook;
            look.To = newTo;
            _currentCamera.SetCurrentLook(look);
        }

        public Vector3 GetCurrentUp() => _currentCamera.CurrentLook.Up;

        public void SetCurrentUp(Vector3 newUp)
        {
            var look = _currentCamera.CurrentLook;
            look.Up = newUp;
            _currentCamera.SetCurrentLook(look);
        }

        public float GetScreenScale(Vector3 position) => _currentCamera.GetScreenScale(position);
        
        /// <summary>
        /// Only the current camera is told now; the stored value reaches another camera when
        /// UpdateCurrentCamera runs on a switch.
        /// </summary>
        public void SetViewportOrigin(Vector2 viewportOrigin)
        {
            _viewportOrigin = viewportOrigin;
            _currentCamera.SetViewportOrigin(_viewportOrigin);
        }

        public void SetViewportSize(Vector2 viewportSize)
        {
            _viewportSize = viewportSize;
            _currentCamera.SetViewportSize(_viewportSize);
        }

        public bool GetCameraReceiveInput() => _currentCamera.ReceiveInput;

        /// <summary>
        /// Applied to every camera so a later switch does not land on one with a stale input flag.
        /// </summary>
        public void SetCameraReceiveInput(bool receiveInput)
        {
            foreach (var camera in _cameras)
                camera.SetReceiveInput(receiveInput);

            _currentCamera.SetReceiveInput(receiveInput);
        }

        public void OnInputEvent(InputSignal inputSignal)
        {
            // While the current camera ignores input, nothing below runs: no type switch, no
            // game-mode update and no magnification.
            if (!_currentCamera.ReceiveInput)
                 return;

            var args = inputSignal.Args;

            // True when the orbiting camera gets a mouse-move or wheel event with a button down
            // and the signal does not ask to stay on the orbiting camera. Example: dragging in the
            // orbit view with a button held sets it, and the camera becomes first-person before
            // the drag is handled.
            var isMyStartConditionAsCrystalBallMode = _currentCamera.Type == CameraTypes.Camera3DCrystalBall &&
             !inputSignal.UseCrystalBallCameraTypeOnly &&
              args.Down && (args.Type == InputEventType.MouseMove || args.Type == InputEventType.MouseWheel);

            // Free view means one of the two 3D cameras is current; there the game-mode start
            // condition also forces first-person.
            if (_currentCamera.ViewType == CameraViewType.Free)
                isMyStartConditionAsCrystalBallMode |= GameModeController.IsMyStartCondition(args);

            // The switch happens before forwarding, so the first-person camera receives this same
            // event.
            if (isMyStartConditionAsCrystalBallMode && _currentCamera.Type != CameraTypes.Camera3DFps)
                SetCameraType(CameraTypes.Camera3DFps);

            // Reset on every event, so game mode stays on only for events the controller accepts
            // in Free view.
            IsGameModeOn = false;

            if (_currentCamera.ViewType == CameraViewType.Free)
                IsGameModeOn = _gameModeController.OnInputEvent(inputSignal); 

            _currentCamera.OnInputEvent(inputSignal, IsGameModeOn);

            if (_middleButtonMagnification)
                _holdButtonMonitor.Process(args);
        }

        public void SetCameraFeatures(CameraFeatures cameraFeatures)
        {
            // Starts from default, so a value other than Full or Restricted leaves every field at
            // its default. Both listed cases enable variable-target zoom and differ only in
            // panning.
            CameraConfig config = default;

            switch (cameraFeatures)
            {
                case CameraFeatures.Full:
                    config.VariableTargetZoom = true;
                    config.PanEnabled = true;
                    break;

                case CameraFeatures.Restricted:
                    config.VariableTargetZoom = true;
                    config.PanEnabled = false;
                    break;
            }

            // All eight cameras get the config, not only the current one.
            foreach (var camera in _cameras)
                camera.SetConfig(config);
        }

        public Look GetBestLook() => _bestLook;

        public Look GetBestLook(in BoundingBox box, PositioningTypes positioningType)
        {
            // The selector writes _bestLook through the out parameter even when it fails; the
            // failure branch then overwrites it with the current camera's default look.
            if (!BestViewSelector.GetBestLook(box, _currentCamera, positioningType, out _bestLook))
                _bestLook = _currentCamera.DefaultLook;

            return _bestLook;
        }

        public void SetBestLook(in BoundingBox box, PositioningTypes positioningType)
        {
            // Only aims the magnificator by setting destination and positioning type; it does not
            // call StartMagnificator.
            var look = GetBestLook(box, positioningType);
            SetupMagnificatorDestinationLook(look);
            SetupMagnificatorPositioningType(positioningType);
        }

        public Look GetDefaultLook() => _currentCamera.DefaultLook;

        public void SetDefaultLook(Look look) => _currentCamera.SetDefaultLook(look);

        /// <summary>
        /// Uses the DefaultLook of the camera current at call time, so after a switch another
        /// camera's default is used.
        /// </summary>
        public void SetDefaultLook(PositioningTypes positioningType)
        {
            var look = _currentCamera.DefaultLook;
            SetupMagnificatorDestinationLook(look);
            SetupMagnificatorPositioningType(positioningType);
        }

        public void SetDefaultLook(Look look, PositioningTypes positioningType)
        {
            // Storing first matters: the next call reads DefaultLook back from the camera, so the
            // magnificator is aimed at the new look.
            SetDefaultLook(look);
            SetDefaultLook(positioningType);
        }

        public void SetLook(Vector3 from, Vector3 to)
        {
            var look = _currentCamera.CurrentLook;
            look.From = from;
            look.To = to;
            _currentCamera.SetCurrentLook(look);
        }

        public void SetLook(Vector3 from, Vector3 to, Vector3 up)
        {
            var look = _currentCamera.CurrentLook;
            look.From = from;
            look.To = to;
            look.Up = up;
            _currentCamera.SetCurrentLook(look);
        }

        public void SetCameraLookToDefault() => 
            _currentCamera.SetCurrentLook(_currentCamera.DefaultLook);

        public void SetCameraToDefault()
        {
            // Goes straight to the FPS camera without SetType, then brings its viewport and the
            // magnificator up to date.
            _currentCamera = _camera3DFps;
            UpdateCurrentCamera();
            // The first-person camera's own default look is applied; unlike the 3D-to-3D
            // transitions, no look, target or mouse state is carried over from the previous
            // camera.
            _currentCamera.SetCurrentLook(_currentCamera.DefaultLook); 
        }
        
        public Vector2 GetViewWindowSize() => _currentCamera.GetWindowSize();

        #region TargetManagement

        public Vector3 GetTarget() => _currentCamera.Target;
        public void SetTarget(Vector3 target) => _currentCamera.SetTarget(target);
        public Vector3? GetSelectionTarget() => _currentCamera.SelectionTarget;
        public void SetSelectionTarget(Vector3? selectionTarget) => _currentCamera.SetSelectionTarget(selectionTarget);

        #endregion

        private void SetupMagnificatorDestinationLook(Look look) =>
            _magnificator.SetDestinationLook(look);

        /// <summary>
        /// Any positioning type requested while a 2D camera is current is replaced by Positioning.
        /// </summary>
        private void SetupMagnificatorPositioningType(PositioningTypes positioningType = PositioningTypes.Positioning) 
        {
            if (_currentCamera.Type == CameraTypes.Camera2D)
                positioningType = PositioningTypes.Positioning;

            _magnificator.SetPositioningType(positioningType);
        }

        public void StartMagnificator() 
        {
            // Rebinds before starting because the current camera may have changed since the
            // magnificator was last bound.
            _magnificator.SetCamera(_currentCamera);
            _magnificator.Start(MagnificatorComplete);
        }

        public void CancelMagnificator() => _magnificator.Stop();

        /// <summary>
        /// After a magnification the reached look's To becomes the camera target. A first-person
        /// camera is then switched to the orbiting one, while 2D and orbiting cameras stay as they
        /// are.
        /// </summary>
        private void MagnificatorComplete()
        {
            SetTarget(_currentCamera.CurrentLook.To);
            
            if (_currentCamera.Type == CameraTypes.Camera2D) 
                return;

            if (_currentCamera.Type == CameraTypes.Camera3DCrystalBall)
                return;

            SetCameraType(CameraTypes.Camera3DCrystalBall);
        }

        /// <summary>
        /// Captures look, target, selection target and last mouse position from the old camera
        /// before switching, then hands them to the orbiting camera, so it resumes from the same
        /// view and mouse state.
        /// </summary>
        private void Camera3DFpsToCamera3DCrystalBall()
        {
            var look = _currentCamera.CurrentLook;
            var target = _currentCamera.Target;
            var selectionTarget = _currentCamera.SelectionTarget;
            var previousMousePos = _currentCamera.PreviousMousePosition;

            _currentCamera = _camera3DCrystalBall;
            _currentCamera3D = (Camera3D)_currentCamera;

            if (_currentCamera is not null)
            {
                _currentCamera.SetPreviousMousePosition(previousMousePos);
                _currentCamera.SetTarget(target);
                _currentCamera.SetSelectionTarget(selectionTarget);
                _currentCamera.SetCurrentLook(look);
            }
        }
        /// <summary>
        /// Same hand-over as the method above, from the orbiting camera back to first-person.
        /// </summary>
        private void Camera3DCrystalBallToCamera3DFps()
        {
            var look = _currentCamera.CurrentLook;
            var target = _currentCamera.Target;
            var selectionTarget = _currentCamera.SelectionTarget;
            var previousMousePos = _currentCamera.PreviousMousePosition;

            _currentCamera = _camera3DFps;
            _currentCamera3D = (Camera3D)_currentCamera;

            if (_currentCamera is not null)
            {
                _currentCamera.SetPreviousMousePosition(previousMousePos);
                _currentCamera.SetTarget(target);
                _currentCamera.SetSelectionTarget(selectionTarget);
                _currentCamera.SetCurrentLook(look);
            }
        }

        /// <summary>
        /// 2D transitions only swap the reference: no look, target or mouse state is copied in
        /// either direction.
        /// </summary>
        private void Camera3DFpsToCamera2D()
        {
            _currentCamera = _currentCamera2D;
        }
        private void Camera2DToCamera3DFps()
        {
            _currentCamera = _camera3DFps;
        }
        private void Camera3DCrystalBallToCamera2D()
        {
            _currentCamera = _currentCamera2D;
        }
        private void Camera2DToCamera3DCrystalBall()
        {
            _currentCamera = _camera3DCrystalBall;
        }

        /// <summary>
        /// Only the six cross-type pairs are handled. Same-type requests and unknown values return
        /// before UpdateCurrentCamera, leaving viewport and magnificator binding untouched.
        /// </summary>
        private void SetType(CameraTypes oldType, CameraTypes newType)
        {
            switch (oldType)
            {
                case CameraTypes.Camera3DFps:
                    switch (newType)
                    {
                        case CameraTypes.Camera3DCrystalBall:
                            Camera3DFpsToCamera3DCrystalBall();
                            break;

                        case CameraTypes.Camera2D:
                            Camera3DFpsToCamera2D();
                            break;

                        default:
                            return;
                    }
                    break;

                case CameraTypes.Camera3DCrystalBall:
                    switch (newType)
                    {
                        case CameraTypes.Camera3DFps:
                            Camera3DCrystalBallToCamera3DFps();
                            break;

                        case CameraTypes.Camera2D:
                            Camera3DCrystalBallToCamera2D();
                            break;

                        default:
                            return;
                    }
                    break;

                case CameraTypes.Camera2D:
                    switch (newType)
                    {
                        case CameraTypes.Camera3DFps:
                            Camera2DToCamera3DFps();
                            break;

                        case CameraTypes.Camera3DCrystalBall:
                            Camera2DToCamera3DCrystalBall();
                            break;

                        default:
                            return;
                    }
                    break;

                default:
                    return;
            }

            // Reached only after an actual transition.
            UpdateCurrentCamera();
        }

        /// <summary>
        /// Unlike SetType, this can select any of the six 2D views; nothing is copied between
        /// cameras.
        /// </summary>
        public void ChangeCameraState(CameraViewType viewType)
        {
            // Both 3D cameras report Free, so asking for Free while the orbiting camera is current
            // returns here and keeps it; from a 2D view, Free always selects first-person.
            if (_currentCamera.ViewType == viewType)
                return;

            switch (viewType)
            {
                case CameraViewType.Free: // Default 3D
                    _currentCamera = _camera3DFps;
                    break;

                case CameraViewType.Top:
                    _currentCamera = _camera2DTop;
                    break;

                case CameraViewType.Bottom:
                    _currentCamera = _camera2DBottom;
                    break;

                case CameraViewType.Front:
                    _currentCamera = _camera2DFront;
                    break;

                case CameraViewType.Back:
                    _currentCamera = _camera2DBack;
                    break;

                case CameraViewType.Left:
                    _currentCamera = _camera2DLeft;
                    break;

                case CameraViewType.Right:
                    _currentCamera = _camera2DRight;
                    break;
            }

            // Runs even when viewType matched no case, re-applying the viewport to the unchanged
            // camera.
            UpdateCurrentCamera();
        }

        /// <summary>
        /// The flying camera receives the camera current at the time of the call; later switches
        /// are not passed on.
        /// </summary>
        public void FlyingCamLoad(string fileName) => _flyingCam.Load(fileName, _currentCamera);

        public void FlyingCamControl(bool start, string fileName)
        {
            if (start)
                _flyingCam.Start(fileName, _currentCamera);
            else
                _flyingCam.Stop();
        }

        /// <summary>
        /// Without this step the new camera keeps the viewport it last had, and the magnificator
        /// stays bound to the previous camera.
        /// </summary>
        private void UpdateCurrentCamera()
        {
            _currentCamera.SetViewportOrigin(_viewportOrigin);
            _currentCamera.SetViewportSize(_viewportSize);
            _magnificator.SetCamera(_currentCamera);
        }

        public void FlyingCamTick(float tick)
        {
            _flyingCam.TickAt(tick);
        }
    }
}
