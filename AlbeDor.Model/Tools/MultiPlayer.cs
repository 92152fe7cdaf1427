/*
 * Plays several scenarios at once, one per group id, and paints their frames into a shared colors
 * map. AddScenario and TurnOffGroup write _scenarios under _locker and raise a change flag. On the
 * next timer callback, NextTick clears the map and copies the dictionary into _scenarios2. It then
 * derives each group's tick from wall-clock time minus that group's start and merges the frames.
 * Start arms the one-shot timer, Pause disarms it, and Stop also drops every group.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.Settings;
using NLog;

namespace AlbeDor.Model.Tools;

public class MultiPlayer
{
    /// <summary>
    /// Created without a due time, so it fires only after Start or NextTick calls Change; a zero
    /// period makes each firing happen once.
    /// </summary>
    private readonly System.Threading.Timer _timer;
    private volatile bool _isBusy;

    private readonly IColorsMap _colorsMap;

    /// <summary>
    /// Written under _locker by AddScenario and TurnOffGroup; the timer thread only reads the copy
    /// in _scenarios2.
    /// </summary>
    private readonly Dictionary<int, (Scenario scenario, long totalTicks, long start, float dimming)> _scenarios = [];
    private Dictionary<int, (Scenario scenario, long totalTicks, long start, float dimming)> _scenarios2 = [];
    private readonly object _locker = new();

    public event EventHandler? IsPlayChanged;

    public MultiPlayer(IColorsMap colorsMap, ISettingsService settingsService)
    {
        var applicationSettings = (ApplicationSettings?)settingsService.GetSettings(SettingsType.Application);
        _colorsMap = colorsMap ?? throw new ArgumentNullException(nameof(colorsMap));
        // Frame period in milliseconds: Fps 25 gives 1000/25 = 40, and Fps 30 gives 33.33, which
        // the cast truncates to 33; without settings it falls back to 40.
        _period = (long)(applicationSettings != null ? 1000f / (int)applicationSettings.Fps : 40f);
        _timer = new System.Threading.Timer(NextTick);
    }

    public bool IsPlay { get; set; } = false;

    private bool _scenariosChanged = false;
    private long _period;

    public bool AddScenario(int groupId, Scenario scenario, long start, float dimming)
    {
        // Read without the lock; a repeat of the same start, scenario and near-equal dimming
        // returns false and changes nothing.
        if (_scenarios.TryGetValue(groupId, out var tuple))
        {
            if (tuple.start == start && tuple.scenario == scenario
                                     && LCMath.NearEqual(tuple.dimming, dimming))
            {
                return false;
            }
        }

        lock (_locker)
        {
            _scenarios[groupId] = (scenario, scenario.TotalTicks, start, dimming);
        }

        _scenariosChanged = true;
        InitializeItemChanged?.Invoke(this, EventArgs.Empty);

        // True when the group was new (the default tuple holds a null scenario) or had another
        // scenario; a changed start or dimming alone is stored but returns false.
        return tuple.scenario != scenario;
    }

    public void Start()
    {
        if (IsPlay)
        {
            return;
        }
        IsPlay = true;
        // The first callback comes after a fixed 40 ms; NextTick schedules every later one from
        // _period.
        _timer.Change(TimeSpan.FromMilliseconds(40L), TimeSpan.Zero);
        IsPlayChanged?.Invoke(this, EventArgs.Empty);
    }

    public void ResetColors()
    {
        _colorsMap.LampColorsToDefault();
    }

    public void SwitchOffLamps()
    {
        _colorsMap.SwitchOffAllLampsOnScreen();
    }

    public void Stop(bool switchOffLamps = true)
    {
        if (IsPlay)
        {
            Pause();
            lock (_locker)
            {
                _scenarios.Clear();
            }
            if (switchOffLamps)
            {
                SwitchOffLamps();
            }
        }
    }

    public void Pause(bool silent = false)
    {
        if (!IsPlay)
        {
            return;
        }

        IsPlay = false;
        // Disables the timer; a callback already running still finishes, but its finally sees
        // IsPlay false and does not re-arm.
        _timer.Change(-1, -1);
        if (!silent)
        {
            IsPlayChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler? InitializeItemChanged;

    private bool TryGetFrame(Scenario scenario, long tick, float dimmingLevel, out ScenarioFrame? frame)
    {
        frame = null;
        var hasFrame = false;
        _isBusy = true;
        try
        {
            hasFrame = scenario.TryGetFrame(tick, out frame, false, dimmingLevel);
        }
        catch (Exception ex)
        {
            // Only the message is logged; false is returned, so the group is skipped for this
            // tick.
            _logger.Error(ex.Message);
        }
        finally
        {
            _isBusy = false;
        }
        return hasFrame;
    }

    private void NextTick(object? sender)
    {
        var start = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        if (_scenariosChanged)
        {
            // Cleared before the new copy so lamps of removed groups do not keep their last
            // colors.
            _colorsMap.Clear();
            lock (_locker)
            {
                _scenarios2 = _scenarios.ToDictionary(x => x.Key, x => x.Value);
            }
            _scenariosChanged = false;
        }
        try
        {
            foreach (var kvp in _scenarios2)
            {
                if (!IsPlay)
                {
                    return;
                }

                var scenario = kvp.Value.scenario;
                // Example: a group started at 1000 ms, now 3500 and totalTicks 2000 gives tick
                // 2500, wrapped to 500; totalTicks 0 leaves it unwrapped.
                var tick = start - kvp.Value.start;
                if (tick > kvp.Value.totalTicks && kvp.Value.totalTicks != 0)
                {
                    tick = tick % kvp.Value.totalTicks;
                }

                // Groups with zero or negative dimming are skipped; frames merge without clearing
                // so all groups share one map.
                if (kvp.Value.dimming > 0 && TryGetFrame(scenario, tick, kvp.Value.dimming, out var frame))
                {
                    _colorsMap.SetColors(frame!.LampColorsMap, clear: false);
                }
            }
        }
        finally
        {
            if (IsPlay)
            {
                _colorsMap.Refresh();
                var elapsed = DateTimeOffset.Now.ToUnixTimeMilliseconds() - start;
                // Keeps callbacks on the period grid: period 40 and 15 ms spent gives 25; 95 ms
                // gives 40 - 15 = 25; exactly 40 gives 40, never 0.
                var nextCallback = _period - elapsed % _period;
                _timer.Change(TimeSpan.FromMilliseconds(nextCallback), TimeSpan.Zero);
            }
        }
    }

    private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();
    private int ccc;

    public void TurnOffGroup(int id)
    {
        lock (_locker)
        {
            _scenarios.Remove(id, out var _);
        }
        // No event is raised here; the removal takes effect at the next callback's copy, which
        // also clears the map.
        _scenariosChanged = true;
    }
}
