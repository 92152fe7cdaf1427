/*
 * Parses a flight script into timed camera actions and computes the camera Look at a given time.
 * Load feeds each line to a four-state parser: a Task block lists actions with durations, then
 * named blocks give each action its eye and target paths. Transition actions are then rebuilt as
 * straight moves between their neighbours. Tick advances through the actions by wall-clock time,
 * while TickAt maps an absolute time directly. Look must hold the starting view before Load, so
 * that a leading Transition can start from it.
 */
using System;
using System.IO;
using AlbeDor.Engine3D.CameraManagement.FlyingCamera.Pathes;
using NLog;

namespace AlbeDor.Engine3D.CameraManagement.FlyingCamera;

internal class FlyingTask
{
    private const string OpenBrace = "{";
    private const string CloseBrace = "}";

    private enum ParseState
    {
        WaitTask,
        WaitEndTask,
        WaitPath,
        WaitEndPath
    }

    private ParseState _state;

    private readonly List<CameraAction> _actions = new List<CameraAction>();
    private readonly List<string> _linesBlock = new List<string>();
    private int _currentIndex;
    private float _currentTime;
    private DateTime _lastTime;

    public Look Look { get; set; }

    private string _pathName = "";

    public FlyingTask()
    {
    }

    /// <summary>
    /// Walks the cumulative durations to find the action covering ms, then interpolates within it.
    /// For durations 2000 and 3000, ms 2500 picks the second action with fraction 500/3000. Past
    /// the total duration, Look is left unchanged.
    /// </summary>
    public void TickAt(float ms)
    {
        float sumtime = 0;
        float prevtime = 0;
        CameraAction curAction = null;
        foreach(CameraAction action in _actions)
        {
            prevtime = sumtime;
            sumtime += action.Time;
            if (ms <= sumtime)
            {
                curAction = action;
                break;
            }
        }

        if (curAction == null)
            return;

        Look = curAction.FlyingPath.GetLook((ms-prevtime) / curAction.Time);
    }

    /// <summary>
    /// With start true, it only rewinds to the first action and restarts the clock. Otherwise it
    /// sets Look from the time reached so far, then adds the real elapsed milliseconds. Reaching
    /// the action's duration resets the time to zero, dropping any overshoot, and moves to the next
    /// action. It returns true once the last action is passed.
    /// </summary>
    public bool Tick(bool start)
    {
        if (start)
        {
            _currentIndex = 0;
            _currentTime = 0;
            _lastTime = DateTime.Now;
            return false;
        }

        CameraAction action = _actions[_currentIndex];
        Look = action.FlyingPath.GetLook(_currentTime / action.Time);

        DateTime curTime = DateTime.Now;
        _currentTime += (float)(curTime - _lastTime).TotalMilliseconds;
        _lastTime = curTime;
        if (_currentTime>=action.Time)
        {
            _currentTime = 0;
            _currentIndex++;
            if (_currentIndex >= _actions.Count)
                return true;
        }

        return false;
    }

    public Look GetLook()
    {
        CameraAction action = _actions[_currentIndex];
        return action.FlyingPath.GetLook(_currentTime / action.Time);
    }

    private float GetFullTime()
    {
        float ftime = 0f;
        foreach(CameraAction action in _actions)
        {
            ftime += action.Time;
        }

        return ftime;
    }

    public void Load(string fileName)
    {
        string[] lines = File.ReadAllLines(fileName);
        _state = ParseState.WaitTask;
        // Parse errors are logged, not thrown; actions parsed before the failure stay in the list.
        try
        {
            foreach (string line in lines)
                Parse(line);
            ReplaceTransitions();
        }
        catch (Exception e)
        {
            Logger logger = LogManager.GetCurrentClassLogger();
            logger.Error("Flycam parsing error " + fileName + "\n" + e.Message);
        }
    }

    /// <summary>
    /// Replaces each Transition with a straight two-point path that keeps its duration. The path
    /// runs from the previous action's end look, or from the initial Look for the first action, to
    /// the next action's start look. The last action is not checked, because it has no successor.
    /// </summary>
    private void ReplaceTransitions()
    {
        for (int i = 0; i < _actions.Count - 1; i++)
        {
            CameraAction act = _actions[i];
            CameraAction actNext = _actions[i+1];
            if (act.ActionName=="Transition")
            {
                CameraAction line = new CameraAction {ActionName = "Line", Time = act.Time};
                Look look = Look;
                Look lookNext = actNext.FlyingPath.GetLook(0);

                if(i>0)
                    look = _actions[i-1].FlyingPath.GetLook(1);

                line.FlyingPath = new FlyingPath("Polyline", look.From, look.To, lookNext.From, lookNext.To);
                _actions[i] = line;
            }
        }
    }

    private bool Parse(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with a semicolon are skipped in every state.
        if (line.Length == 0 || line.StartsWith(";"))
            return true;

        switch (_state)
        {
            case ParseState.WaitTask:
                if (line=="Task")
                    _state = ParseState.WaitEndTask;
                break;
            case ParseState.WaitEndTask:
                if (line == OpenBrace)
                {
                    _actions.Clear();
                }
                else if (line == CloseBrace)
                {
                    _state = ParseState.WaitPath;
                }
                else
                {
                    // An action line is a name, optionally followed by whole seconds. "Orbit 5"
                    // gives 5000 ms, while a missing or non-integer second token keeps the 1000 ms
                    // default.
                    string[] parts = line.Split(' ');

                    if (parts.Length >= 1)
                    {
                        CameraAction action = new CameraAction();
                        if (parts.Length > 1 && int.TryParse(parts[1], out var time))
                            action.Time = time*1000;
                        action.ActionName = parts[0];
                        _actions.Add(action);
                    }
                }
                break;
            case ParseState.WaitPath:
                if (line == OpenBrace)
                {
                    _state = ParseState.WaitEndPath;
                    _linesBlock.Clear();
                }
                else
                {
                    _pathName = line;
                }
                break;
            case ParseState.WaitEndPath:
                if (line == CloseBrace)
                {
                    // The block attaches to the first action with this name; a block naming no
                    // action is discarded.
                    CameraAction action = _actions.Find(x => x.ActionName == _pathName);
                    if (action != null)
                    {
                        action.FlyingPath = new FlyingPath(_pathName, _linesBlock);
                    }

                    _state = ParseState.WaitPath;
                }
                else
                {
                    _linesBlock.Add(line);
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
            
        return true;
    }
}
