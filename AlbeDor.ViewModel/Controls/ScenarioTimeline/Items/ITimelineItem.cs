/*
 * Contract for an item on a scenario timeline. It is placed by Id and ParentId and spans Start to
 * Finish. It has read-only rise and fade times, selection, and events for each kind of change.
 */
using System;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;
public interface ITimelineItem
{
    int Id { get; }

    int ParentId { get; }

    string Name { get; }

    event EventHandler IntervalChanged;
    event EventHandler RiseTimeChanged;
    event EventHandler FadeTimeChanged;

    long Start { get; set; }

    long Finish { get; set; }

    bool IsSelected { get; }

    void Select();

    long RiseTime { get; }

    long FadeTime { get; }
}
