/*
 * Base for a block on the scenario timeline that wraps an LCObject and the IPlayingEntity that
 * plays it. The constructor subscribes to four events on them and Dispose removes the same four,
 * so Dispose must run before an item is discarded or the model keeps it referenced. Start and
 * Finish react only to a new value: they rebuild the display text, then raise IntervalChanged. A
 * duration change on the playing entity moves Finish and leaves Start where it is.
 */
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;

public abstract class TimelineItem : ITimelineItem
{
    public event EventHandler IntervalChanged;
    public event EventHandler RiseTimeChanged;
    public event EventHandler FadeTimeChanged;
    
    private readonly IPlayingEntity _playItem;
    private long _start;
    private long _finish;
    protected string _name;
    private int _digitsCount = 1;

    public TimelineItem(LCObject itree, IPlayingEntity playItem)
    {
        Model = itree;
        _playItem = playItem;
        // Calls the derived override before the derived constructor body runs, while Start and
        // Finish are still 0.
        UpdateDisplayString();
        itree.NameChanged += OnNameChanged;
        playItem.TotalTicksChanged += OnDurationChanged;
        playItem.RiseTimeChanged += OnRiseTimeChanged;
        playItem.FadeTimeChanged += OnFadeTimeChanged;
    }

    private void OnFadeTimeChanged(object sender, EventArgs e) => FadeTimeChanged?.Invoke(this, EventArgs.Empty);
    private void OnRiseTimeChanged(object sender, EventArgs e) => RiseTimeChanged?.Invoke(this, EventArgs.Empty);

    internal LCObject Model { get; }
    public string Name => _name;
    public int Id => Model.Id;
    public int ParentId => Model.ParentId;

    public long Start
    {
        get => _start;
        set
        {
            if (_start != value)
            {
                _start = value;
                UpdateDisplayString();
                OnIntervalChanged();
            }
        }
    }

    public long Finish
    {
        get => _finish;
        set
        {
            if (_finish != value)
            {
                _finish = value;
                UpdateDisplayString();
                OnIntervalChanged();
            }
        }
    }

    public bool IsSelected { get; protected set; }
    public void Select() => HistoryCommandBuilder.Current.SelectObjects([Model], false);
    protected abstract long MinDuration { get; }

    public long RiseTime => _playItem.RiseTime;
    public long FadeTime => _playItem.FadeTime;

    public virtual void Dispose()
    {
        Model.NameChanged -= OnNameChanged;
        _playItem.TotalTicksChanged -= OnDurationChanged;
        _playItem.RiseTimeChanged -= OnRiseTimeChanged;
        _playItem.FadeTimeChanged -= OnFadeTimeChanged;
    }

    /// <summary>
    /// Start is set first, so one call can raise IntervalChanged twice; start 2000 with 1500 ticks
    /// gives Finish 3500.
    /// </summary>
    public void UpdateStartFinish(long start, long totalTicks)
    {
        Start = start;
        Finish = totalTicks + start;
    }

    protected double GetDuration()
    {
        // Divides by 1000 to get seconds and rounds to one digit: 3500 - 2000 = 1500 gives 1.5,
        // and 1234 gives 1.2.
        var seconds = (Finish - Start) / 1000f;
        return Math.Round(seconds, _digitsCount);
    }

    protected abstract void UpdateDisplayString();

    private void OnDurationChanged(object sender, EventArgs e)
    {
        // Start stays put, so the block grows or shrinks from its right edge.
        Finish = Start + _playItem.TotalTicks;
    }

    private void OnNameChanged(object sender, EventArgs e)
    {
        UpdateDisplayString();
    }

    private void OnIntervalChanged()
    {
        IntervalChanged?.Invoke(this, EventArgs.Empty);
    }
}
