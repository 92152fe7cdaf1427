/*
 * Row for a playing Unit whose children are TrackLines, one per track of the unit. Interval
 * changes from any track are re-raised as this row's IntervalChanged, and the unit's rise and fade
 * events are forwarded. When the unit's tracks change, the row reconciles them by Id: unknown
 * tracks get a new, subscribed TrackLine, and lines whose Id no longer exists are disposed and
 * removed.
 */
using Unit = AlbeDor.Model.Entities.Playing.Unit;
using System.Collections.ObjectModel;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;

public class UnitLine : TimeLine
{
    private List<TrackLine> _tracks;
    private Unit _model;
    
    /// <summary>
    /// Reads model.Parent.Id, so the unit must already have a parent.
    /// </summary>
    public UnitLine(Unit model, ScenarioManager scenarioManager) : base(model, scenarioManager, model.Parent.Id)
    {
        _model = model;
        _tracks = model.Tracks.Select(track => new TrackLine(track, this, scenarioManager)).ToList();
        _tracks.ForEach(i => i.IntervalChanged += I_IntervalChanged);
        TimeLineItems = new ObservableCollection<ITimelineItem>(_tracks);
        model.TracksChanged += Model_TracksChanged;
        model.RiseTimeChanged += OnRiseTimeChanged;
        model.FadeTimeChanged += OnFadeTimeChanged;
    }

    private void I_IntervalChanged(object sender, EventArgs e)
    {
        OnIntervalChanged();
    }

    /// <summary>
    /// Empty, so tracks that a TrackLine forwards here are not placed.
    /// </summary>
    public override void Drop(object item, long time, bool isCopy)
    {
    }

    public override void Dispose()
    {
        base.Dispose();
        _tracks.ForEach(a =>
        {
            a.IntervalChanged -= I_IntervalChanged;
            a.Dispose();
        });
        _model.TracksChanged -= Model_TracksChanged;
        _model.RiseTimeChanged -= OnRiseTimeChanged;
        _model.FadeTimeChanged -= OnFadeTimeChanged;
    }

    private void Model_TracksChanged(object sender, EventArgs e)
    {
        var tracks = _model.Tracks;
        foreach (var track in tracks)
        {
            // Matching is by Id, so a replaced track object with an existing Id keeps its old
            // line.
            if (_tracks.All(a => a.Id != track.Id))
            {
                var trackLine = new TrackLine(track, this, ScenarioManager);
                trackLine.IntervalChanged += I_IntervalChanged;
                _tracks.Add(trackLine);
                TimeLineItems.Add(trackLine);
            }
        }

        // Removals are collected first because _tracks cannot change while it is being enumerated.
        var toRemove = new List<TrackLine>();
        foreach (var item in _tracks)
        {
            if (!tracks.Any(x => x.Id == item.Id))
                toRemove.Add(item);
        }
        
        toRemove.ForEach(a =>
        {
            a.Dispose();
            _tracks.Remove(a);
        });
        
        toRemove.ForEach(a =>
        {
            TimeLineItems.Remove(a);
        });
    }
}
