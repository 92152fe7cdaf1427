/*
 * Contract for a timeline row that is itself a timeline item and holds child items in an
 * observable collection. It also covers moving, dropping, resizing, selecting and bounds checks
 * for those items.
 */
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Numerics;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;
public interface ITimeline : ITimelineItem
{
    ObservableCollection<ITimelineItem> TimeLineItems { get; set; }

    void Move();
    /// <summary>
    /// There are two drop overloads. This one takes dragged items with a target parent id and row.
    /// The next takes an object, a time and a copy flag.
    /// </summary>
    void Drop(IEnumerable<ITimelineItem> dragItems, int newParentId, IEnumerable<ITimelineItem> newRow);
    void Drop(object item, long time, bool isCopy);
    void StopMovingBorder(ITimelineItem item, bool isRight, bool withOverlay);
    void Select(IEnumerable<ITimelineItem> items);
    void CancelMove();

    /// <summary>
    /// These two methods return through out parameters the lowest and highest value an item's start
    /// or finish may take.
    /// </summary>
    void CalculateMinMaxForStart(ITimelineItem path, out long minStart, out long maxStart);
    void CalculateMinMaxForFinish(ITimelineItem path, out long minFinish, out long maxFinish);
}
