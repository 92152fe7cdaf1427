/*
 * Abstract row of the scenario timeline over an LCObject, holding its child items in
 * TimeLineItems. Its span is derived from the children rather than stored: Start is the smallest
 * child Start and Finish the largest child Finish, and assignments to either are discarded.
 * Editing hooks such as Drop, Move and Select do nothing here and are overridden by rows that
 * support them.
 */
using System.Collections.ObjectModel;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;
namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;

public abstract class TimeLine : ITimeline
{
    public event EventHandler IntervalChanged;
    public event EventHandler RiseTimeChanged;
    public event EventHandler FadeTimeChanged;
    private readonly LCObject _model;
    protected readonly ScenarioManager ScenarioManager;
    
    protected TimeLine(LCObject tree, ScenarioManager scenarioManager, int parentId)
    {
        ScenarioManager = scenarioManager;
        _model = tree;
        ParentId = parentId;
        TimeLineItems = [];
    }
    
    public ObservableCollection<ITimelineItem> TimeLineItems { get; set; }
    
    public int Id => _model.Id;
    public string Name => _model.Name;
    public int ParentId { get; }

    public long Start
    {
        // An empty row gives 0; children spanning 100–500 and 300–900 give Start 100 and Finish
        // 900.
        get => TimeLineItems.Count <= 0 ? 0 : TimeLineItems.Min(a=>a.Start);
        set { }
    }

    public long Finish
    {
        get => TimeLineItems.Count <= 0 ? 0 : TimeLineItems.Max(a=>a.Finish);
        set {  }
    }

    public bool IsSelected { get; }
    public virtual void StopMovingBorder(ITimelineItem item, bool isRight, bool withOverlay) { }
    public virtual void Drop(object item, long time, bool isCopy) { }
    public virtual void Move() { }
    public virtual void Drop(IEnumerable<ITimelineItem> dragItems, int newParentId, IEnumerable<ITimelineItem> newRow) { }
    public virtual void CancelMove() { }
    public virtual void Select() { }
    public virtual long RiseTime { get; }
    public virtual long FadeTime { get; }
    public virtual void Select(IEnumerable<ITimelineItem> items) { }

    public virtual void Dispose()
    {
        
    }

    /// <summary>
    /// By default the border cannot move: both bounds equal the item's current Start, and the
    /// finish version below does the same with Finish.
    /// </summary>
    public virtual void CalculateMinMaxForStart(ITimelineItem path, out long minStart, out long maxStart)
    {
        minStart = path.Start;
        maxStart = path.Start;
    }

    public virtual void CalculateMinMaxForFinish(ITimelineItem path, out long minFinish, out long maxFinish)
    {
        minFinish = path.Finish;
        maxFinish = path.Finish;
    }

    protected void OnIntervalChanged()
    {
        IntervalChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Unlike OnIntervalChanged, these pass on the original sender rather than this row.
    /// </summary>
    protected void OnRiseTimeChanged(object sender, EventArgs eventArgs) => RiseTimeChanged?.Invoke(sender,eventArgs);
    protected void OnFadeTimeChanged(object sender, EventArgs eventArgs) => FadeTimeChanged?.Invoke(sender,eventArgs);
}
