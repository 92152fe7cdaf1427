namespace Talneto.ControlX.Entities.Scenarios.Effects;

/// <summary>
/// Effect that repeats Repeat times within its Duration. Each period ramps up over CyclicRiseTime
/// and down over the last CyclicFadeTime ticks, as an item does over its whole length with Rise
/// and Fade.
/// </summary>
public abstract class BaseCyclicEffect : Effect
{
    private int _repeat = 1;
    private long _cyclicRiseTime;
    private long _cyclicFadeTime;

    public int Repeat
    {
        get { return _repeat; }
        set
        {
            if (_repeat != value)
            {
                _repeat = value;
                OnPropertyChanged(nameof(Repeat));
            }
        }
    }

    public long CyclicRiseTime
    {
        get { return _cyclicRiseTime; }
        set
        {
            if (_cyclicRiseTime != value)
            {
                _cyclicRiseTime = value;
                OnPropertyChanged(nameof(CyclicRiseTime));
            }
        }
    }

    public long CyclicFadeTime
    {
        get { return _cyclicFadeTime; }
        set
        {
            if (_cyclicFadeTime != value)
            {
                _cyclicFadeTime = value;
                OnPropertyChanged(nameof(CyclicFadeTime));
            }
        }
    }

    /// <summary>
    /// Length of one period in ticks; 0 when Duration or Repeat gives none.
    /// </summary>
    protected long Period => Repeat > 0 ? Duration / Repeat : 0;

    /// <summary>
    /// Level within the current period. Example: Duration 1000, Repeat 2 and CyclicRiseTime 100
    /// give 0.5 at tick 550 (50 ticks into the second period).
    /// </summary>
    protected float GetCycleRiseOrFadeLevel(long tick)
    {
        var period = Period;
        if (period <= 0)
            return 1f;

        var inPeriod = tick % period;
        if (CyclicRiseTime > 0 && CyclicRiseTime > inPeriod)
            return (float)inPeriod / CyclicRiseTime;
        if (CyclicFadeTime > 0 && period - CyclicFadeTime < inPeriod)
            return (float)(period - inPeriod) / CyclicFadeTime;

        return 1f;
    }
}
