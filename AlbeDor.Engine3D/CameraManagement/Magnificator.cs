/*
 * Animates a camera from its current look to a destination look over MagnificationTime seconds,
 * then calls a completion action. SetCamera, SetDestinationLook and SetPositioningType configure
 * it before Start. Start records the camera's current eye, target and clip size and starts a
 * repeating timer. The timer callback moves all three part of the way toward the destination on
 * each tick and applies the result.
 */
using System;
using System.Numerics;
using System.Timers;
using Timer = System.Timers.Timer;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.CameraManagement.Cameras;

namespace AlbeDor.Engine3D.CameraManagement;

internal class Magnificator
{
    private BaseCamera currentCamera;

    private Vector3 oldEye = Vector3.Zero;
    private Vector3 oldCenter = Vector3.Zero;
    private Vector3 newEye = Vector3.Zero;
    private Vector3 newCenter = Vector3.Zero;

    private const float MagnificationTime = 0.3f;
    private float totalTicks;
    private float currentTicks;
    private readonly Timer _magnificationTimer;
    private float oldClipSize;
    private float newClipSize;
    private Look endLook;

    private PositioningTypes positioningType;
    private Action action;

    public Magnificator(BaseCamera camera)
    {
        SetCamera(camera);
        SetDestinationLook(camera.DefaultLook);
        SetPositioningType(PositioningTypes.Magnification);

        _magnificationTimer = new Timer { AutoReset = true, Interval = 1000.0 / CameraSettings.MagnificationUpdatesPerSecond };
        _magnificationTimer.Elapsed += UpdateMagnification;
    }

    public void SetCamera(BaseCamera camera)
    {
        currentCamera = camera;
    }

    public void SetDestinationLook(Look destLook)
    {
        endLook = destLook;
    }

    public void SetPositioningType(PositioningTypes type)
    {
        positioningType = type;
    }

    public void Start(Action currentAction)
    {
        action = currentAction;

        oldEye = currentCamera.CurrentLook.From;
        oldCenter = currentCamera.CurrentLook.To;
        oldClipSize = currentCamera.CurrentLook.ClipSize;

        // With Magnification the eye moves to the destination eye; any other positioning type
        // keeps the current eye and changes only target and clip size.
        newEye = positioningType == PositioningTypes.Magnification ? endLook.From : currentCamera.CurrentLook.From;
        newCenter = endLook.To;
        newClipSize = endLook.ClipSize;

        // Tick count of the animation; at 100 updates per second this is 0.3 * 100 = 30.
        totalTicks = MagnificationTime * CameraSettings.MagnificationUpdatesPerSecond;
        currentTicks = 0;
        _magnificationTimer.Start();
    }

    public void Stop()
    {
        _magnificationTimer.Stop();
    }

    private void UpdateMagnification(object sender, ElapsedEventArgs elapsedEventArgs)
    {
        // Runs on the timer thread; the action fires on the tick after currentTicks passes
        // totalTicks.
        if (currentTicks > totalTicks)
        {
            _magnificationTimer.Stop();
            action.Invoke();
            return;
        }

        float x = (currentTicks++) / totalTicks;
        // Eased factor that rises fast and then slows: x = 0.5 gives atan(1)*0.9 ≈ 0.71, and x = 1
        // gives atan(2)*0.9 ≈ 0.996.
        float t = (float)Math.Atan(2.0f * x) * 0.9f;

        Vector3 eye = Vector3.Lerp(oldEye, newEye, t);
        Vector3 center = Vector3.Lerp(oldCenter, newCenter, t);

        float clipSize = oldClipSize + t * (newClipSize - oldClipSize);
        // The camera's current up vector is kept unchanged.
        currentCamera.SetCurrentLook(new Look(eye, center, currentCamera.CurrentLook.Up, clipSize));
    }
}
