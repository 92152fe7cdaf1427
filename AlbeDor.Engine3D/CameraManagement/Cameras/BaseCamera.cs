/*
 * Keeps a camera's look (eye, look point, up, clip size), viewport and projection matrices in
 * step, and turns mouse and wheel input into new looks. OnInputEvent sends each event to look, pan
 * or zoom helpers. Each helper builds a new Look through the virtual TurnLeft, TurnUp, MoveAside,
 * MoveUp and MoveFront hooks and stores it with SetCurrentLook. UpdateViewProjection then rebuilds
 * the view, projection, combined matrix and frustum, and raises CameraChanged. Camera2D slides a
 * bird's-eye view across an axis plane and zooms by shrinking the clip size; Camera3DCrystalBall
 * orbits the eye around the look point and zooms along the view line. PreviousMousePosition must
 * be refreshed after each move so that the next delta is relative, and GetPickRay reads the cached
 * combined matrix, so that matrix must already be current.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.Entities.Enums;
using AlbeDor.Global;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.CameraManagement.Cameras
{
    /// <summary>
    /// The base hooks return the look unchanged, except MoveFront, which zooms along a line.
    /// Derived cameras decide whether turning and panning do anything.
    /// </summary>
    public abstract class BaseCamera
    {
        /// <summary>
        /// Assigned only at the end of OnInputEvent, so while an event is being handled the value
        /// from the previous event is in force. It switches MoveFront to the game-mode routes and
        /// removes the wheel divisor in Zooming.
        /// </summary>
        protected bool IsGameModeOn;
        /// <summary>
        /// Replaced at the start of every input event. In game mode, GameModeNumber 0 picks the
        /// constant-speed move and any other value picks the variable-speed move.
        /// </summary>
        protected GameModeParameters GameModeParameters;

        /// <summary>
        /// Pick ray from current mouse position, from the camera position to the mouse position
        /// </summary>
        protected Ray _currentPickRay;

        /// <summary>
        /// Built from the starting look. It gets its plane when Ctrl+middle is pressed and gets
        /// start or end calls on every mouse move, depending on whether Ctrl is held.
        /// </summary>
        protected PanoramingController _panoramingController;

        /// <summary>
        /// Top-left corner of the viewport in pixels. SetViewportOrigin keeps both axes at zero or
        /// above.
        /// </summary>
        protected Vector2 _viewportOrigin;
        /// <summary>
        /// Viewport size in pixels. SetViewportSize keeps each axis at 1 or more, so the aspect
        /// divisions never divide by zero.
        /// </summary>
        protected Vector2 _viewportSize;

        /// <summary>
        /// Size of the view window in world units: the near-plane size for perspective, and the
        /// full clip box for ortho. Camera2D divides it by the viewport size to turn a pixel drag
        /// into a world distance.
        /// </summary>
        protected Vector2 _windowSize;

        protected Matrix4x4 _view;
        protected Matrix4x4 _proj;
        /// <summary>
        /// Computed as view times projection. GetPickRay unprojects through it and the frustum is
        /// built from it. SetViewProj can overwrite it until the next UpdateViewProjection.
        /// </summary>
        private Matrix4x4 _viewProj;
        protected CameraConfig Config { get; private set; }
        public CameraTypes Type { get; }

        /// <summary>
        /// Set from outside. When it is HittingObject, zoom speed scales with the distance to the
        /// target and an overshoot stops 0.125 units short.
        /// </summary>
        private CameraHit Hit { get; set; }
        public CameraProjectionType ProjectionType { get; private set; }
        public CameraViewType ViewType { get; }
        public Look DefaultLook { get; private set; }
        public Look CurrentLook { get; private set; }
        public Vector3 Target { get; private set; }
        /// <summary>
        /// When not null, this replaces Target as the point that variable-speed game-mode zoom runs
        /// toward.
        /// </summary>
        public Vector3? SelectionTarget { get; private set; }
        public bool ReceiveInput { get; private set; }
        public Frustum BoundingFrustum { get; private set; }
        /// <summary>
        /// Anchor for the mouse deltas that drive look and pan.
        /// </summary>
        public Vector2 PreviousMousePosition { get; private set; }

        /// <summary>
        /// Raised after every rebuild of the combined matrix. Field initialisers run before the
        /// constructor body, so the rebuild inside the constructor reaches only this empty default.
        /// </summary>
        public Action CameraChanged = () => { };

        /// <summary>
        /// For dx and dy calculations
        /// </summary>
        protected float _runLength;

        protected DateTime _oldDateTime;

        private bool _moving = false;

        /// <summary>
        /// The viewport and window start at 1x1, so the aspect is 1 until SetViewportSize is
        /// called. The matrices are built once here so that they are valid before any input
        /// arrives.
        /// </summary>
        protected BaseCamera(CameraTypes type, CameraProjectionType projectionType, CameraViewType viewType, Look defaultLook, CameraConfig config = new())
        {
            Config = config;
            Type = type;
            ProjectionType = projectionType;
            ViewType = viewType;
            DefaultLook = defaultLook;
            CurrentLook = DefaultLook;
            Target = Vector3.Zero;
            SelectionTarget = null;
            ReceiveInput = true;
            _view = Matrix4x4.Identity;
            _proj = Matrix4x4.Identity;
            _viewProj = Matrix4x4.Identity;
            BoundingFrustum = new Frustum(Matrix4x4.Identity);
            PreviousMousePosition = Vector2.Zero;
            _viewportSize = Vector2.One;
            _windowSize = Vector2.One;
            _panoramingController = new(CurrentLook);
            _runLength = 1f;
            _moving = false;
            UpdateViewProjection();
        }

        public void SetConfig(CameraConfig config)
        {
            Config = config;
        }

        public void SetReceiveInput(bool receiveInput)
        {
            ReceiveInput = receiveInput;
        }

        public void SetPreviousMousePosition(Vector2 previousMousePosition)
        {
            PreviousMousePosition = previousMousePosition;
        }

        public virtual void SetCurrentLook(Look look)
        {
            // A look whose From or To fails LCMath.IsValid is ignored without notice, and the
            // previous look and matrices stay.
            if (!LCMath.IsValid(look.From) || !LCMath.IsValid(look.To))
            {
                return;
            }
            CurrentLook = look;
            UpdateViewProjection();
        }

        /// <summary>
        /// Sets the default look
        /// </summary>
        public void SetDefaultLook(Look look)
        {
            // The matrices depend only on CurrentLook, so this rebuild does not reflect the new
            // default.
            DefaultLook = look;
            UpdateViewProjection();
        }

        public void SetHit(CameraHit hit)
        {
            Hit = hit;
        }

        public void SetTarget(Vector3 target)
        {
            // An invalid target is ignored and the old target is kept.
            if (!LCMath.IsValid(target))
            {
                return;
            }
            Target = target;
        }

        public void SetSelectionTarget(Vector3? selectionTarget)
        {
            // Null is accepted and clears the selection target; a non-null point that is invalid
            // is ignored.
            if (selectionTarget is not null && !LCMath.IsValid((Vector3)selectionTarget))
            {
                return;
            }
            SelectionTarget = selectionTarget;
        }

        public void SetViewportOrigin(Vector2 origin)
        {
            _viewportOrigin = origin;
            // Each axis is clamped on its own; for example (-5, 20) becomes (0, 20).
            if (_viewportOrigin.X < 0)
            {
                _viewportOrigin.X = 0;
            }

            if (_viewportOrigin.Y < 0)
            {
                _viewportOrigin.Y = 0;
            }

            UpdateViewProjection();
        }

        public Vector2 GetViewportSize()
        {
            return _viewportSize;
        }

        public void SetViewportSize(Vector2 size)
        {
            _viewportSize = size;
            // Each axis is clamped to at least 1; for example (800, 0) becomes (800, 1), which
            // gives an aspect of 800.
            if (_viewportSize.X <= 0)
            {
                _viewportSize.X = 1;
            }

            if (_viewportSize.Y <= 0)
            {
                _viewportSize.Y = 1;
            }
            UpdateViewProjection();
        }

        public float GetClipSize()
        {
            return CurrentLook.ClipSize;
        }

        public Vector2 GetWindowSize()
        {
            return _windowSize;
        }

        public float GetScreenScale(Vector3 position)
        {
            // In perspective the scale grows linearly with the distance from the eye. In ortho it
            // ignores position and uses the visible width; for example, clip 10 with an 800x400
            // viewport gives aspect 2 and width 40, which is then divided by the ortho factor. Any
            // other projection type gives 1.
            switch (ProjectionType)
            {
                case CameraProjectionType.Perspective:
                    Vector3 from = CurrentLook.From;
                    return (position - from).Length() / CameraSettings.ScreenScaleFactorPerspective;
                case CameraProjectionType.Ortho:
                    float aspect = _viewportSize.X / _viewportSize.Y;
                    return 2f * CurrentLook.ClipSize * aspect / CameraSettings.ScreenScaleFactorOrtho;
                default: return 1;
            }
        }

        public void SetProjectionType(CameraProjectionType projectionType)
        {
            ProjectionType = projectionType;
            UpdateViewProjection();
        }

        /// <summary>
        /// Pans the camera horizontally and/or vertically 
        /// </summary>
        /// <param name="dX">Movement in X coordinates</param>
        /// <param name="dY">Movement in Y coordinates</param>
        /// <param name="dT">Time</param>
        public void Panoraming(float dX, float dY, float dT)
        {
            // Passes a zero mouse position. If panning is disabled the look stays the same, but
            // this rebuild still runs and raises CameraChanged.
            MousePan(dX, dY, dT, Vector2.Zero);

            UpdateViewProjection();
        }

        /// <summary>
        /// Zooms the camera to/from the current target
        /// </summary>
        /// <param name="dZ">Movement in Z direction</param>
        /// <param name="dT">Time</param>
        public void Zooming(float dZ, float dT)
        {
            // The wheel delta is divided by WheelFactor outside game mode and used raw in game
            // mode, with game mode taken from the previous event.
            float wheelDivisor = CameraSettings.WheelFactor;
            if (IsGameModeOn)
            {
                wheelDivisor = 1f;
            }
            Zoom(dZ / wheelDivisor, dT);

            UpdateViewProjection();
        }

        public void OnInputEvent(InputSignal inputSignal, bool isGameModeOn)
        {
            InputEventsArgs inputEventsArgs = inputSignal.Args;
            GameModeParameters = inputSignal.GameModeParameters;
            // Moving the anchor to the current location first makes this event's delta zero; for
            // example, a move to (100, 50) with reset set yields dx = dy = 0.
            if (inputEventsArgs.ResetMousePosition)
            {
                SetPreviousMousePosition(inputEventsArgs.Location);
            }
            switch (inputEventsArgs.Type)
            {
                case InputEventType.MouseMove:
                    // These are two separate checks, so a move with both middle button and Ctrl
                    // held both turns and pans. Both read the same PreviousMousePosition, which is
                    // updated only after both have run.
                    if (inputEventsArgs.KeyHold.HasFlag(KeyHold.MiddleButton))
                    {
                        MouseLook(inputSignal);
                    }
                    if (inputEventsArgs.KeyHold.HasFlag(KeyHold.Ctrl))
                    {
                        // The start or end call is made on every move, so releasing Ctrl ends
                        // mouse panning at the next move.
                        _panoramingController.StartPanoramingWithMouse();
                        MousePan(inputSignal);
                    }
                    else
                    {
                        _panoramingController.EndPanoramingWithMouse();
                    }
                    // The anchor is advanced after handling so that the next move measures from
                    // here.
                    SetPreviousMousePosition(inputEventsArgs.Location);
                    break;
                case InputEventType.MouseWheel:
                    MouseZoom(inputSignal);
                    break;
                case InputEventType.MiddleButton:
                    if (inputEventsArgs.Down)
                    {
                        // The looks returned inside InitVariableSpeedGameModeDeltas are not
                        // applied; only state that the hooks set matters, such as _runLength from
                        // the base zoom path.
                        InitVariableSpeedGameModeDeltas(CurrentLook, inputEventsArgs.Location);
                    }
                    break;
                case InputEventType.CtrlMiddleButton:
                    if (inputSignal.Args.Down)
                    {
                        // The pick ray at the press point, together with the current Hit, Target
                        // and look, sets the pan plane. Anchoring the mouse makes the first pan
                        // delta start from the press point.
                        _currentPickRay = GetPickRay(inputEventsArgs.Location);
                        _panoramingController.SetPanoramingPlane(_currentPickRay, Hit, Target, CurrentLook);
                        SetPreviousMousePosition(inputEventsArgs.Location);
                    }
                    break;
                default:
                    // For any other event, a button press re-anchors the mouse.
                    if (inputEventsArgs.Down)
                    {
                        SetPreviousMousePosition(inputEventsArgs.Location);
                    }
                    break;
            }

            // Stored last, so it governs the next event rather than this one.
            IsGameModeOn = isGameModeOn;
        }

        public Ray GetPickRay(Vector2 mousePosition, Vector2? depthRange = null)
        {
            // Depth range defaults to 0..1; a caller can pass min and max as the X and Y of
            // depthRange.
            float minDepth = 0;
            float maxDepth = 1;

            if (depthRange is not null)
            {
                minDepth = depthRange.Value.X;
                maxDepth = depthRange.Value.Y;
            }

            // Clamps the mouse into the viewport, whose last pixel is origin + size - 1; with
            // origin (0,0) and size (800,600), (900, -5) becomes (799, 0).
            if (mousePosition.X < _viewportOrigin.X) mousePosition.X = _viewportOrigin.X;
            if (mousePosition.Y < _viewportOrigin.Y) mousePosition.Y = _viewportOrigin.Y;
            if (mousePosition.X > _viewportOrigin.X + _viewportSize.X - 1) mousePosition.X = _viewportOrigin.X + _viewportSize.X - 1;
            if (mousePosition.Y > _viewportOrigin.Y + _viewportSize.Y - 1) mousePosition.Y = _viewportOrigin.Y + _viewportSize.Y - 1;

            // Window depth 0 and 1 unproject to points on the near and far planes; their
            // difference gives the ray direction.
            Vector3 nearPoint = new Vector3(mousePosition.X, mousePosition.Y, 0);
            Vector3 farPoint = new Vector3(mousePosition.X, mousePosition.Y, 1);

            nearPoint = Utilities.Unproject(ref nearPoint, _viewportOrigin.X, _viewportOrigin.Y, _viewportSize.X, _viewportSize.Y, minDepth, maxDepth, ref _viewProj);
            farPoint = Utilities.Unproject(ref farPoint, _viewportOrigin.X, _viewportOrigin.Y, _viewportSize.X, _viewportSize.Y, minDepth, maxDepth, ref _viewProj);
            Vector3 direction = farPoint - nearPoint;
            direction = Vector3.Normalize(direction);
            // If unprojection gives invalid values, for example NaN from normalising a zero-length
            // difference, the ray falls back to running from the eye along the view direction.
            if (LCMath.IsValid(nearPoint) && LCMath.IsValid(direction))
            {
                _currentPickRay = new Ray(nearPoint, direction);
                return _currentPickRay;
            }
            _currentPickRay = new Ray(CurrentLook.From, Vector3.Normalize(CurrentLook.To - CurrentLook.From));
            return _currentPickRay;
        }

        public Vector3 GetCurrentLookFrom()
        {
            return CurrentLook.From;
        }

        public Vector3 GetActualPosition()
        {
            return GetCurrentLookFrom();
        }

        public Ray GetCurrentPickRay()
        {
            return _currentPickRay;
        }

        public Matrix4x4 GetView()
        {
            return _view;
        }

        public Matrix4x4 GetProj()
        {
            return _proj;
        }
        public Matrix4x4 GetViewProj()
        {
            return _viewProj;
        }

        public void SetViewProj(Matrix4x4 viewProj)
        {
            _viewProj = viewProj;
        }

        public void UpdateViewProjection()
        {
            // Only Perspective and Ortho rebuild; any other type leaves the matrices as they are
            // and raises no CameraChanged.
            switch (ProjectionType)
            {
                case CameraProjectionType.Perspective:
                    UpdatePerspective();
                    break;
                case CameraProjectionType.Ortho:
                    UpdateOrtho();
                    break;
            }
        }

        private void UpdateViewProj()
        {
            // System.Numerics uses row vectors, so view * proj applies the view first. The frustum
            // and the listeners then see the new matrix.
            _viewProj = _view * _proj;
            BoundingFrustum = new Frustum(_viewProj);
            CameraChanged();
        }

        private void UpdatePerspective()
        {
            // The window width is the near-plane width 2·tan(fov/2)·zNear and the height is width
            // / aspect; for example fov 90° and zNear 0.1 give width 0.2, and aspect 2 gives
            // height 0.1. The view uses world Y as up, whatever CurrentLook.Up holds.
            float fov = LCMath.ToRadians(CameraSettings.Fov);
            float aspect = _viewportSize.X / _viewportSize.Y;
            float windowWidth = 2f * (float)Math.Tan(fov / 2) * CameraSettings.ZNear;
            float windowHeight = windowWidth / aspect;
            _proj = Matrix4x4.CreatePerspectiveFieldOfView(fov, aspect, CameraSettings.ZNear, CameraSettings.ZFar);
            _view = Matrix4x4.CreateLookAt(CurrentLook.From, CurrentLook.To, Vector3.UnitY);
            _windowSize = new Vector2(windowWidth, windowHeight);
            UpdateViewProj();
        }

        private void UpdateOrtho()
        {
            Vector3 from = CurrentLook.From;
            Vector3 to = CurrentLook.To;
            // Up comes from the view type, not from the look, so a view along an axis never gets
            // an up vector parallel to it.
            Vector3 up = Camera2D.GetUp(ViewType);
            _view = Matrix4x4.CreateLookAt(from, to, up);
            float clipSize = CurrentLook.ClipSize;
            float aspect = _viewportSize.X / _viewportSize.Y;
            // ClipSize is half the visible height; for example clip 5 with a 1000x500 viewport
            // gives a 20x10 box.
            float width = 2f * clipSize * aspect;
            float height = 2f * clipSize;
            _proj = Matrix4x4.CreateOrthographic(width, height, CameraSettings.Camera2DNear, CameraSettings.Camera2DFar);
            _windowSize = new Vector2(width, height);
            UpdateViewProj();
        }

        private void InitVariableSpeedGameModeDeltas(Look inputLook, Vector2 mouseLocation)
        {
            // Each hook receives CurrentLook, and the inputLook parameter is not read.
            MoveAside(CurrentLook, 10, 1, mouseLocation);
            MoveUp(CurrentLook, 10, 1, mouseLocation);
            MoveFront(CurrentLook, 0.1f, 1);
        }

        private void MouseLook(InputSignal inputSignal)
        {
            // Pixel delta from the anchor; MouseLook turns it into degrees.
            float dx = inputSignal.Args.Location.X - PreviousMousePosition.X;
            float dy = inputSignal.Args.Location.Y - PreviousMousePosition.Y;
            MouseLook(dx, dy);
            UpdateViewProjection();
        }

        private void MousePan(InputSignal inputSignal)
        {
            float dx = inputSignal.Args.Location.X - PreviousMousePosition.X;
            float dy = inputSignal.Args.Location.Y - PreviousMousePosition.Y;
            MousePan(dx, dy, 1, inputSignal.Args.Location);
            UpdateViewProjection();
        }

        private void MouseZoom(InputSignal inputSignal)
        {
            // dt is fixed at 1, so one notch changes the zoom input by ±1 before the camera's own
            // scaling.
            float dz = inputSignal.Args.Wheel / 120f; // 120 api chart std wheel every rotation
            Zoom(dz, 1);
            UpdateViewProjection();
        }


        protected void MouseLook(float dx, float dy)
        {
            Look look = CurrentLook;
            float degreesLeft = 0;
            if (Math.Abs(dx) > 0)
            {
                // A drag across the full viewport width gives -90°; for example, with an 800 px
                // viewport, dx = 80 gives -9°. A zero delta leaves the angle at 0.
                degreesLeft = (-90f * dx) / _viewportSize.X;
            }
            float degreesUp = 0;
            if (Math.Abs(dy) > 0)
            {
                degreesUp = (-90f * dy) / _viewportSize.Y;
            }
            // The turn to the left happens first, and the upward turn is applied to that result;
            // SetCurrentLook then validates and rebuilds.
            look = TurnLeft(look, degreesLeft);
            look = TurnUp(look, degreesUp);
            SetCurrentLook(look);
        }

        protected void MousePan(float dx, float dy, float dt, Vector2 currentMousePosition)
        {
            // With panning turned off in the config, the look is left as it is.
            if (!Config.PanEnabled)
            {
                return;
            }

            Look look = CurrentLook;
            // The side move runs before the up move, and the up move works on the side-moved look;
            // a zero delta skips its hook.
            if (Math.Abs(dx) > 0) { look = MoveAside(look, dx, dt, currentMousePosition); }
            if (Math.Abs(dy) > 0) { look = MoveUp(look, dy, dt, currentMousePosition); }
            SetCurrentLook(look);
        }

        /// <summary>
        /// When the user toggles in turning the camera
        /// </summary>
        protected virtual Look TurnLeft(Look inputLook, float degrees)
        {
            // No turning in the base class; Camera3DCrystalBall supplies orbiting.
            return inputLook;
        }

        /// <summary>
        /// When the user toggles in turning the camera up
        /// </summary>
        protected virtual Look TurnUp(Look inputLook, float degrees)
        {
            return inputLook;
        }

        /// <summary>
        /// When the user toggles in panning the camera
        /// </summary>
        protected virtual Look MoveUp(Look inputLook, float dy, float dt, Vector2 currentMousePosition)
        {
            return inputLook;
        }

        /// <summary>
        /// When the user toggles in panning the camera
        /// </summary>
        protected virtual Look MoveAside(Look inputLook, float dx, float dt, Vector2 currentMousePosition)
        {
            return inputLook;
        }

        /// <summary>
        /// Moves the camera front by the given amounts 
        /// </summary>
        protected virtual Look MoveFront(Look inputLook, float dz, float dt)
        {
            // The base zoom runs toward Target and moves the eye and the look point together.
            return MoveFront(inputLook, dz, dt, true, true);
        }

        private void Zoom(float dz, float dt)
        {
            // MoveFront is virtual here, so each camera type applies its own zoom.
            Look look = MoveFront(CurrentLook, dz, dt);
            SetCurrentLook(look);
        }

        protected Look MoveFront(Look inputLook, float dz, float dt, bool useTarget, bool moveCenter)
        {
            // In game mode, useTarget and moveCenter are ignored and GameModeNumber picks the
            // route; any number other than 0 falls to variable speed.
            if (IsGameModeOn)
            {
                switch (GameModeParameters.GameModeNumber)
                {
                    case 0:
                        {
                            return MoveFrontConstantSpeedGameMode(inputLook, dz, dt);
                        }
                    case 1:
                    default:
                        {
                            return MoveFrontVariableSpeedGameMode(inputLook, dz, dt);
                        }
                }
            }
            return MoveFrontVariableSpeed(inputLook, dz, dt, useTarget, moveCenter);
        }

        private Look MoveFrontConstantSpeedGameMode(Look inputLook, float dz, float dt)
        {
            // Reads CurrentLook rather than inputLook. The eye and look point move by dz·dt along
            // the unit view direction; for example, dz 2 and dt 0.5 move them 1 unit.
            Vector3 from = CurrentLook.From;
            Vector3 to = CurrentLook.To;
            Vector3 up = Vector3.Normalize(CurrentLook.Up);
            Vector3 front = Vector3.Normalize(to - from);
            from += front * dz * dt;
            to += front * dz * dt;
            return new Look(from, to, up, CurrentLook.ClipSize);
        }

        private Look MoveFrontVariableSpeedGameMode(Look inputLook, float dz, float dt)
        {
            Vector3 from = CurrentLook.From;
            Vector3 to = CurrentLook.To;
            Vector3 up = CurrentLook.Up;
            // The unnormalised vector to the target is used, so only the sign of dz matters and dt
            // is the fraction of the distance covered. For example, an eye at (0,0,10) with Target
            // at the origin, dz = 3 and dt = 0.1 moves to (0,0,9).
            Vector3 front = Target - from;

            if (SelectionTarget is not null)
            {
                front = (Vector3)SelectionTarget - from;
            }

            _runLength = front.Length();
            from += front * Math.Sign(dz) * dt;
            to += front * Math.Sign(dz) * dt;

            return new Look(from, to, up, CurrentLook.ClipSize);
        }

        private Look MoveFrontVariableSpeed(Look inputLook, float dz, float dt, bool useTarget, bool moveCenter)
        {
            Vector3 from = CurrentLook.From;
            Vector3 to = CurrentLook.To;
            Vector3 up = CurrentLook.Up;
            // The direction is the view line, or the line toward Target when useTarget is set; the
            // step length comes from GetFrontDelta.
            Vector3 front = to - from;

            if (useTarget)
            {
                front = Target - from;
            }

            float frontLength = front.Length();
            float frontDelta = GetFrontDelta(front, dz, dt);

            Vector3 newEyePos = from + Vector3.Normalize(front) * frontDelta;
            Vector3 futureFront = to - newEyePos;
            if (useTarget)
            {
                futureFront = Target - newEyePos;
            }

            // When an object is hit and the trial step passes the target (the dot product turns
            // negative), the step stops 0.125 units short of it. Without a hit, a step longer than
            // the distance is cut to 75% of that distance; for example, distance 10 and step 12
            // give 7.5. A backward step (negative dz) triggers neither cut.
            if (Hit == CameraHit.HittingObject)
            {
                float dotFront = Vector3.Dot(front, futureFront);
                if (dotFront < 0)
                {
                    frontDelta = frontLength - 0.125f;
                }
            }
            else
            {
                if (frontDelta > frontLength)
                {
                    frontDelta = frontLength - frontLength * 0.25f;
                }
            }


            Vector3 delta = Vector3.Normalize(front) * frontDelta;
            from += delta;
            // When moveCenter is false the look point stays put, so the eye closes in on it.
            if (moveCenter)
            {
                to += delta;
            }

            return new Look(from, to, up, CurrentLook.ClipSize);
        }

        private float GetFrontDelta(Vector3 front, float dz, float dt)
        {
            // With variable zoom and an object hit, the scale is the full distance in game mode or
            // 10% of it otherwise; with variable zoom and no hit, the last _runLength is kept;
            // without variable zoom it is 1. For example, distance 50, dz 1 and dt 1 outside game
            // mode give 5.001.
            if (Config.VariableTargetZoom)
            {
                if (Hit == CameraHit.HittingObject)
                {
                    // If we're not tilted in this case then the following controller
                    // will produce very zoomed-in results, the closer the mouse cursor is
                    // to the center
                    if (IsGameModeOn)
                    {
                        _runLength = front.Length();
                    }
                    else
                    {
                        _runLength = front.Length() * 0.1f;
                    }
                }
            }
            else
            {
                _runLength = 1;
            }
            return _runLength * dz * dt + 0.001f; // moving on an axis are the same
        }
    }

    /// <summary>
    /// Axis-aligned bird's-eye camera: panning slides the eye and look point across the view plane,
    /// and zoom scales the clip size.
    /// </summary>
    public class Camera2D : BaseCamera
    {
        public Camera2D(CameraProjectionType projectionType, CameraViewType viewType, Look defaultLook, CameraConfig config = new()) : base(CameraTypes.Camera2D, projectionType, viewType, defaultLook, config)
        {
        }

        protected override Look MoveUp(Look inputLook, float dy, float dt, Vector2 currentMousePosition)
        {
            // The eye is first snapped to the bird-eye height along the view axis. realUp is
            // screen-up at right angles to the view, and the pixel delta is scaled by world per
            // pixel; for example, window height 10 over a 500 px viewport with dy = 50 gives 1
            // unit. dt is not used.
            Vector3 from = ProjectOnBirdEyePlane(inputLook.From, ViewType);
            Vector3 to = inputLook.To;
            Vector3 up = Vector3.Normalize(inputLook.Up);
            Vector3 front = Vector3.Normalize(to - from);
            Vector3 left = Vector3.Normalize(Vector3.Cross(up, front));
            Vector3 realUp = Vector3.Normalize(Vector3.Cross(front, left));

            if (_viewportSize.Y <= 0)
            {
                _viewportSize.Y = 1;
            }

            Vector3 delta = realUp * (dy * (_windowSize.Y / _viewportSize.Y));

            from += delta;
            to += delta;

            return new Look(from, to, up, inputLook.ClipSize);
        }

        protected override Look MoveAside(Look inputLook, float dx, float dt, Vector2 currentMousePosition)
        {
            // left is up × front, so dx slides along the screen horizontal and the eye and look
            // point move equally.
            Vector3 from = ProjectOnBirdEyePlane(inputLook.From, ViewType);
            Vector3 to = inputLook.To;
            Vector3 up = Vector3.Normalize(inputLook.Up);
            Vector3 front = Vector3.Normalize(to - from);
            Vector3 left = Vector3.Normalize(Vector3.Cross(up, front));

            if (_viewportSize.X <= 0)
            {
                _viewportSize.X = 1;
            }

            Vector3 delta = left * (dx * (_windowSize.X / _viewportSize.X));
            from += delta;
            to += delta;

            return new Look(from, to, up, inputLook.ClipSize);
        }

        protected override Look MoveFront(Look inputLook, float dz, float dt)
        {
            Vector3 from = ProjectOnBirdEyePlane(inputLook.From, ViewType);
            Vector3 to = inputLook.To;
            Vector3 up = inputLook.Up;
            float clipSize = inputLook.ClipSize;
            // The clip size changes by 10% per call according to the sign of dz only: 10 becomes 9
            // for positive dz and 11 for negative, and dz 0 leaves it unchanged. It never drops
            // below 0.001.
            clipSize = clipSize * (1 - Math.Sign(dz) * 0.1f);
            if (clipSize < 0.001f)
            {
                clipSize = 0.001f;
            }

            float frontLength = 0;
            Vector3 delta = Vector3.Zero;

            // Both points lie on the bird-eye plane, so the eye slides within that plane toward
            // Target. If the eye is already above Target, only the clip size changes.
            Vector3 front = ProjectOnBirdEyePlane(Target, ViewType) - from;
            if (front == Vector3.Zero)
            {
                return new Look(from, to, up, clipSize);
            }
            if (Config.VariableTargetZoom)
            {
                // Variable zoom moves dz times 10% of the distance; for example, distance 20 and
                // dz 1 move 2 units. The other branch moves dz units along the unit direction. dt
                // is not used.
                frontLength = front.Length();
                dz = dz * frontLength * 0.1f;
                delta = Vector3.Normalize(front) * dz;
                from += delta;
                to += delta;
                return new Look(from, to, up, clipSize);
            }
            else
            {
                front = Vector3.Normalize(front);
                frontLength = 1;
                dz *= frontLength;
                delta = front * dz;
                from += delta;
                to += delta;
                return new Look(from, to, up, clipSize);
            }
        }

        public static Vector3 ProjectOnZeroPlane(Vector3 point, CameraViewType viewType)
        {
            // Zeroes the coordinate along the view axis; any view type not listed is returned
            // unchanged.
            Vector3 projectedPoint = point;
            switch (viewType)
            {
                case CameraViewType.Right:
                case CameraViewType.Left:
                    projectedPoint.X = 0;
                    break;
                case CameraViewType.Top:
                case CameraViewType.Bottom:
                    projectedPoint.Y = 0;
                    break;
                case CameraViewType.Front:
                case CameraViewType.Back:
                    projectedPoint.Z = 0;
                    break;
            }

            return projectedPoint;
        }

        public static Vector3 ProjectOnBirdEyePlane(Vector3 point, CameraViewType viewType)
        {
            Vector3 projectedPoint = point;
            // Sets the view-axis coordinate to plus or minus BirdEyeHeight, so the eye sits on the
            // side the view looks from; for example Top puts Y at +h and Bottom puts Y at -h.
            switch (viewType)
            {
                case CameraViewType.Right:
                    projectedPoint.X = -CameraSettings.BirdEyeHeight;
                    break;
                case CameraViewType.Left:
                    projectedPoint.X = CameraSettings.BirdEyeHeight;
                    break;
                case CameraViewType.Top:
                    projectedPoint.Y = CameraSettings.BirdEyeHeight;
                    break;
                case CameraViewType.Bottom:
                    projectedPoint.Y = -CameraSettings.BirdEyeHeight;
                    break;
                case CameraViewType.Front:
                    projectedPoint.Z = CameraSettings.BirdEyeHeight;
                    break;
                case CameraViewType.Back:
                    projectedPoint.Z = -CameraSettings.BirdEyeHeight;
                    break;
            }

            return projectedPoint;
        }

        public static Vector3 GetUp(CameraViewType viewType)
        {
            // Top and Bottom look along Y, so -Z serves as up; the side views use +Y. Any other
            // type gets a zero vector.
            switch (viewType)
            {
                case CameraViewType.Top:
                case CameraViewType.Bottom:
                    return -Vector3.UnitZ;
                case CameraViewType.Left:
                case CameraViewType.Right:
                case CameraViewType.Front:
                case CameraViewType.Back:
                    return Vector3.UnitY;
            }

            return Vector3.Zero;
        }
    }

    public class Camera3D : BaseCamera
    {
        public Camera3D(CameraTypes type, CameraProjectionType projectionType, CameraViewType viewType, Look defaultLook, CameraConfig config = new()) : base(type, projectionType, viewType, defaultLook, config)
        {

        }

        /// <summary>
        /// Checks if the camera eye position is parallel to the up normal
        /// </summary>
        /// <param name="front">The view direction</param>
        /// <param name="up">The camera up axis</param>
        /// <returns>True if the camera eye position is parallel to the up normal, false otherwise</returns>
        protected static bool Locked(Vector3 front, Vector3 up)
        {
            // For unit vectors, |dot| above 0.999 means within about 2.6° of parallel or
            // antiparallel; the upper bound only admits rounding above 1.
            float result = Math.Abs(Vector3.Dot(front, up));
            return 0.999f < result && result < 1.001f;
        }

    }

    public class Camera3DCrystalBall : Camera3D
    {
        public Camera3DCrystalBall(CameraProjectionType projectionType, CameraViewType viewType, Look defaultLook, CameraConfig config = new()) : base(CameraTypes.Camera3DCrystalBall, projectionType, viewType, defaultLook, config)
        {
        }

        private Look RotateAroundAxis(Look inputLook, float degrees, Vector3 axis)
        {
            // The eye's offset from the look point is rotated about an axis through the look
            // point, so the look point stays fixed and the eye keeps its distance.
            float radians = LCMath.ToRadians(degrees);
            var rotation = Matrix4x4.CreateFromAxisAngle(axis, radians);
            Vector3 from = inputLook.From;
            Vector3 to = inputLook.To;
            Vector3 up = Vector3.Normalize(inputLook.Up);

            // If the new view direction is nearly parallel to up, the unrotated look is returned,
            // so an orbit stops short of the pole instead of flipping.
            from = Vector3.Transform(from - to, rotation) + to;

            // We calculate with respect to the angle up after rotation - a locked angle!
            if (Locked(Vector3.Normalize(to - from), up))
            {
                return inputLook;
            }
            return new Look(from, to, up, inputLook.ClipSize);
        }

        protected override Look TurnLeft(Look inputLook, float degrees)
        {
            // Four times the base angle: a full-width drag becomes -360°, one full turn around the
            // look point.
            degrees = 4 * degrees;
            Vector3 from = inputLook.From;
            Vector3 to = inputLook.To;
            Vector3 up = Vector3.Normalize(inputLook.Up);
            Vector3 front = Vector3.Normalize(to - from);
            Vector3 left = Vector3.Normalize(Vector3.Cross(up, front));
            // Rotating about realUp orbits the eye sideways around the look point.
            Vector3 realUp = Vector3.Normalize(Vector3.Cross(front, left));

            // Rotate left on the up axis - realUp
            return RotateAroundAxis(inputLook, degrees, realUp);
        }

        protected override Look TurnUp(Look inputLook, float degrees)
        {
            Vector3 from = inputLook.From;
            Vector3 to = inputLook.To;
            Vector3 up = Vector3.Normalize(inputLook.Up);
            Vector3 front = Vector3.Normalize(to - from);
            Vector3 left = Vector3.Normalize(Vector3.Cross(up, front));

            // Rotate up on the left axis
            return RotateAroundAxis(inputLook, -degrees, left);
        }

        protected override Look MoveFront(Look inputLook, float dz, float dt)
        {
            // Zoom runs along the view line toward the look point, not toward Target, and only the
            // eye moves, so the overshoot clamps are measured against the look point.
            return MoveFront(inputLook, dz, dt, false, false);
        }

        // Optional for the 3d camera
        protected sealed override Look MoveUp(Look inputLook, float dy, float dt, Vector2 currentMousePosition)
        {
            // Sealed to do nothing, so Ctrl-drag panning leaves this camera where it is.
            return inputLook;
        }

        // Optional for the 3d camera
        protected sealed override Look MoveAside(Look inputLook, float dx, float dt, Vector2 currentMousePosition)
        {
            // Sealed like MoveUp, so horizontal panning has no effect either.
            return inputLook;
        }
    }
}
