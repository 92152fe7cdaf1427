/*
 * Moves the camera continuously while Left Shift is held: W/S zoom forward and back, A/D pan left
 * and right, E/Q pan up and down. OnInputEvent tracks held keys and creates, restarts or stops one
 * MovingTask per direction. A repeating timer then calls Quant on a timer thread, which steps
 * every task and applies its speed to the camera. Each task ramps its speed up to a maximum, holds
 * it, and ramps it down after release. Releasing Shift clears all tasks and held keys and stops
 * the timer.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.CameraManagement.Cameras;
using AlbeDor.Mathematics;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Keys = System.Windows.Forms.Keys;

namespace AlbeDor.Engine3D.CameraManagement;

internal class GameModeController
{
    /// <summary>
    /// Timer period in milliseconds, so Quant runs about a hundred times per second.
    /// </summary>
    private const double TimerInterval = 10;
    /// <summary>
    /// Only these six keys start or steer motion; IsMyStartCondition uses the same map.
    /// </summary>
    private static readonly Dictionary<int, Direct> _keysMap = new()
    {
        {(int)Keys.W, Direct.Forward},
        {(int)Keys.S, Direct.Backward},
        {(int)Keys.A, Direct.Left},
        {(int)Keys.D, Direct.Right},
        {(int)Keys.E, Direct.Up},
        {(int)Keys.Q, Direct.Down}
    };

    /// <summary>
    /// Holds at most one task per direction, because CreateMovingTask reuses an existing one; it is
    /// touched both by input handling and by the timer callback.
    /// </summary>
    private readonly ThreadSafeList<MovingTask> _movingTasks;
    private readonly BaseCamera _camera;
    private readonly Timer _timer;

    /// <summary>
    /// Key codes currently held, used to ignore auto-repeated key-down events.
    /// </summary>
    private readonly List<int> _pressedKeys;

    public GameModeController(BaseCamera camera)
    {
        _camera = camera;
        _movingTasks = new ThreadSafeList<MovingTask>();
        _pressedKeys = new List<int>();
        _timer = new Timer { AutoReset = true, Interval = TimerInterval };
        _timer.Elapsed += Quant;
    }

    /// <summary>
    /// True only for a key-down on a mapped key with Left Shift held; Shift+W qualifies, while W
    /// alone or Shift+R does not.
    /// </summary>
    public static bool IsMyStartCondition(InputEventsArgs args)
    {
        return args.Down && (args.KeyHold & KeyboardHoldStates.LeftShift) != 0 && _keysMap.ContainsKey(args.KeyCode);
    }

    /// <summary>
    /// An event without Left Shift resets all motion and returns false; any other event returns
    /// true and makes sure the timer runs, even if it is not a key event.
    /// </summary>
    public bool OnInputEvent(InputSignal inputSignal)
    {
        InputEventsArgs args = inputSignal.Args;
        if ((args.KeyHold & KeyboardHoldStates.LeftShift) == 0)
        {
            Clear();
            _timer.Stop();
            return false;
        }

        if (args.Type == InputEventType.Key)
        {
            KeysProceed(inputSignal);
        }

        if (!_timer.Enabled)
        {
            _timer.Start();
        }
        return true;
    }

    private void Clear()
    {
        _movingTasks.Clear();
        _pressedKeys.Clear();
    }

    private void KeysProceed(InputSignal inputSignal)
    {
        int key = inputSignal.Args.KeyCode;
        bool isDown = inputSignal.Args.Down;
        if (!_keysMap.TryGetValue(key, out Direct direct))
            return;

        if (isDown)
        {
            // Without this check each auto-repeat would call CreateMovingTask and restart the
            // acceleration.
            if (_pressedKeys.Contains(key))
                return;
            _pressedKeys.Add(key);
            CreateMovingTask(inputSignal);
        }
        else // isUp
        {
            _pressedKeys.Remove(key);
            // The task either stops at once or starts decelerating, as StopImmediately says, and
            // stays in the list until IsDone.
            _movingTasks.Get(x => x.Direct == direct)?.Stop(inputSignal.GameModeParameters.StopImmediately);
        }
    }

    private void CreateMovingTask(InputSignal inputSignal)
    {
        GameModeParameters gameModeParameters = inputSignal.GameModeParameters;
        int key = inputSignal.Args.KeyCode;
        Direct direct = _keysMap[key];
        MovingTask task = _movingTasks.Get(x => x.Direct == direct);
        // A task still decelerating from an earlier release is restarted instead of adding a
        // second task for the same direction.
        if (task == null)
            _movingTasks.Add(new MovingTask(direct, gameModeParameters.Speed, _timer.Interval));
        else
            task.Start();
    }

    /// <summary>
    /// Removal runs after stepping, so a task's final zero-speed step is still applied to the
    /// camera.
    /// </summary>
    private void Quant(object sender, ElapsedEventArgs elapsedEventArgs)
    {
        _movingTasks.ForEach(task =>
        {
            task.Step();
            Perform(task.Direct, task.Speed, task.DeltaTime);
        });
        _movingTasks.Remove(x => x.IsDone());
    }

    /// <summary>
    /// Each axis uses the same speed with opposite signs for its two directions.
    /// </summary>
    private void Perform(Direct direct, float speed, float deltaTime)
    {
        switch (direct)
        {
            case Direct.Forward:
                _camera.Zooming(speed, deltaTime);
                break;
            case Direct.Backward:
                _camera.Zooming(-speed, deltaTime);
                break;
            case Direct.Left:
                _camera.Panoraming(speed, 0, deltaTime);
                break;
            case Direct.Right:
                _camera.Panoraming(-speed, 0, deltaTime);
                break;
            case Direct.Up:
                _camera.Panoraming(0, speed, deltaTime);
                break;
            case Direct.Down:
                _camera.Panoraming(0, -speed, deltaTime);
                break;
        }
    }
}
/// <summary>
/// Speed profile for one direction: linear ramp from a start speed to a maximum, hold, then linear
/// ramp down to zero after Stop.
/// </summary>
internal class MovingTask
{
    private enum State : byte { Stopping, Acceleration, Uniform, Deceleration }

    /// <summary>
    /// Speed change per second; with a maximum of 40 a full ramp up or down takes 0.5 s.
    /// </summary>
    private const float Acceleration = 80.0f; // м/с^2
    private const float Deceleration = 80.0f; // м/с^2

    /// <summary>
    /// Speed recorded at the last Stop; both ramps are computed from it.
    /// </summary>
    private float _initialSpeed;
    private readonly float _maxSpeed;

    /// <summary>
    /// _startTime marks the last Start or Stop for the ramp; _oldDateTime marks the previous Step
    /// for DeltaTime.
    /// </summary>
    private long _startTime;
    private DateTime _oldDateTime;

    private State _state;

    public MovingTask(Direct direct, float maxSpeed, double timerInterval)
    {
        Direct = direct;
        Speed = 0.0f;
        DeltaTime = 0.0f;
        _initialSpeed = 0.0f;
        _maxSpeed = maxSpeed;
        Start();
    }

    public Direct Direct { get; }

    public float Speed { get; private set; }

    public float DeltaTime { get; private set; }

    public void Start()
    {
        _startTime = DateTime.Now.Ticks;
        _oldDateTime = DateTime.Now;
        _state = State.Acceleration;
    }

    public bool Step()
    {
        // Seconds since the last Start or Stop; a DateTime tick is 100 ns.
        float delta = (DateTime.Now.Ticks - _startTime) / 10_000_000.0f;
        var now = DateTime.Now;
        // Seconds since the previous Step, about 0.01 with a 10 ms timer; the caller scales camera
        // motion by it.
        DeltaTime = (float)(now - _oldDateTime).TotalMilliseconds / 1000;
        _oldDateTime = now;
        switch (_state)
        {
            case State.Acceleration:
                if (Speed < _maxSpeed)
                {
                    // Example: start speed 0, maximum 40, 0.25 s after Start gives 80*0.25 = 20;
                    // from 0.5 s on it is clamped to 40 and the state becomes Uniform.
                    Speed = _initialSpeed + Acceleration * delta;
                    if (Speed > _maxSpeed)
                    {
                        Speed = _maxSpeed;
                        _state = State.Uniform;
                    }
                }
                break;
            case State.Deceleration:
                if (Speed > 0)
                {
                    // Example: stopped at 40, 0.3 s later gives 40 - 24 = 16; past 0.5 s it is
                    // clamped to 0 and the task enters Stopping.
                    Speed = _initialSpeed - Deceleration * delta;
                    if (Speed < 0)
                    {
                        Speed = 0;
                        _state = State.Stopping;
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    public bool IsDone()
    {
        return _state == State.Stopping;
    }

    /// <summary>
    /// Non-immediate stops decelerate from the current speed, with the ramp clock reset to now.
    /// </summary>
    public void Stop(bool immediately = false)
    {
        if (immediately)
        {
            Speed = 0;
            _state = State.Stopping;
        }
        else
        {
            _state = State.Deceleration;
            _initialSpeed = Speed;
            _startTime = DateTime.Now.Ticks;
        }
    }
}
