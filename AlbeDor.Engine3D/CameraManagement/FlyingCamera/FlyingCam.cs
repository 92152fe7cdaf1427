/*
 * Drives a camera along a loaded flight script, either from its own 15 ms timer or from times the
 * caller passes to TickAt. Start loads the script, rewinds the task clock with Tick(true) and
 * starts the timer. Each elapsed event advances the task by wall-clock time and copies its Look to
 * the camera until the last action ends. Load, directly or through Start, must run before TickAt,
 * since it is what sets the camera.
 */
using System.Timers;
using AlbeDor.Engine3D.CameraManagement.Cameras;

namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera;

/// <summary>
/// Plays a flight script on a camera, either driven by its own timer or stepped by explicit time
/// through TickAt.
/// </summary>
public class FlyingCam
{
    private readonly System.Timers.Timer _timer;
    private readonly FlyingTask _flyingTask;
    private BaseCamera _camera;
    private volatile bool _timerBusy;

    public FlyingCam()
    {
        _flyingTask = new FlyingTask();

        _timer = new System.Timers.Timer
        {
            AutoReset = true,
            Interval = 15,
        };
        _timer.Elapsed += _timer_Elapsed;
    }

    public void Start(string fileName, BaseCamera camera)
    {
        if (_timer.Enabled)
            return;
        Load(fileName, camera);
        _flyingTask.Tick(true);
        _timer.Start();
    }

    public void Load(string fileName, BaseCamera camera)
    {
        _camera = camera;
        _flyingTask.Look = _camera.CurrentLook;
        _flyingTask.Load(fileName);
    }

    public void Stop() => _timer.Stop();

    public void TickAt(float millisec)
    {
        _flyingTask.TickAt(millisec);
        _camera.SetCurrentLook(_flyingTask.Look);
    }

    private void _timer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // Elapsed can be raised on pool threads; an event that arrives while the previous handler
        // is still running is dropped rather than queued.
        if (_timerBusy)
            return;

        _timerBusy = true;
        bool isFinished = _flyingTask.Tick(false);
        _camera.SetCurrentLook(_flyingTask.Look);
        if(isFinished)
            Stop();
        _timerBusy = false;
    }
}
