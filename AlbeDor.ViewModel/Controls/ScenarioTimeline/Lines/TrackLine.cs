/*
 * Row for one Track whose blocks are its effects, with drag bounds for resizing them. The bound
 * methods look only at an item's neighbors in the list GetOrderItems returns. They keep each
 * effect at least the minimum effect duration long and keep a gap of _minTransitionDuration
 * between the borders they compare. Effects dropped on the row go to AddEntitiesToTrackCmd, while
 * dropped tracks are handed to the owning UnitLine when there is one.
 */
using Effect = AlbeDor.Model.Entities.Playing.Effects.Effect;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;

public class TrackLine(Track model, ScenarioManager scenarioManager)
    : SequenceTimeline<Effect, Track>(model, scenarioManager, -1)
{
    private readonly long _minEffectDuration = Helper.MinEffectDuration;
    private readonly long _minTransitionDuration = 100;
    private readonly AddEntitiesToTrackCmd _addEntitiesToTrackCmd = new AddEntitiesToTrackCmd(scenarioManager);
    private UnitLine _parent;

    /// <summary>
    /// Only this constructor sets _parent; a TrackLine built with the primary constructor forwards
    /// no dropped tracks.
    /// </summary>
    public TrackLine(Track model, UnitLine parent, ScenarioManager scenarioManager) : this(model, scenarioManager)
    {
        _parent = parent;
    }

    public string RasterName => ((PlayingEntityWithRaster)_model)?.Raster?.DisplayName??String.Empty;

    public override void CalculateMinMaxForStart(ITimelineItem path, out long minStart, out long maxStart)
    {
        minStart = 0;
        
        var collection = GetOrderItems();
        var index = collection.IndexOf(path);
        if (index > 0)
        {
            ITimelineItem previousItem = collection.ElementAt(index - 1);
            // With preLast at 0–1000, previous at 800–2000 and a gap of 100, minStart is first
            // 900, then max(900, 1100) = 1100 because previous overlaps preLast.
            minStart = previousItem.Start + _minTransitionDuration;
            if (index - 1 > 0)
            {
                ITimelineItem preLastItem = collection.ElementAt(index - 2);
                
                if (previousItem.Finish>preLastItem.Start)
                    minStart = Math.Max(minStart, preLastItem.Finish + _minTransitionDuration);
            }
        }
        
        // The left edge stops the minimum effect duration before Finish and, when the next block
        // starts before this one ends, 100 before that block's Start.
        maxStart = path.Finish - _minEffectDuration;
        if (index + 1 < collection.Count)
        {
            ITimelineItem nextItem = collection.ElementAt(index + 1);
            if (nextItem.Start < path.Finish)
                maxStart = Math.Min(maxStart, nextItem.Start - _minTransitionDuration);
        }
    }

    public override void CalculateMinMaxForFinish(ITimelineItem path, out long minFinish, out long maxFinish)
    {
        minFinish = path.Start + _minEffectDuration;
        
        var collection = GetOrderItems();
        var index = collection.IndexOf(path);
        if (index > 0)
        {
            ITimelineItem previousItem = collection.ElementAt(index - 1);
            if (previousItem.Finish > path.Start)
                minFinish = Math.Max(minFinish, previousItem.Finish + _minTransitionDuration);
        }

        // The last block has no right limit; otherwise Finish stays 100 before the next block's
        // Finish and before the Start of the block after it, so a next block ending at 4000 and
        // one after it starting at 3500 give min(3900, 3400) = 3400.
        maxFinish = long.MaxValue;
        if (index + 1 < collection.Count)
        {
            ITimelineItem nextItem = collection.ElementAt(index + 1);
            maxFinish = nextItem.Finish - _minTransitionDuration;
            
            if (index + 2 < collection.Count)
            {
                ITimelineItem nn = collection.ElementAt(index + 2);
                maxFinish = Math.Min(maxFinish, nn.Start - _minTransitionDuration);
            }
        }
    }

    public override void Drop(object item, long dropTime, bool isCopy)
    {
        if (item is Effect effect)
            _addEntitiesToTrackCmd.Execute(_model, [effect], dropTime, isCopy);
        else if (item is Track track)
            _parent?.Drop(track, dropTime, isCopy);
    }
    
    protected override TimelineItem CreateItem(Effect value, long start, bool isSelected = false)
    {
        var effectItem = new EffectItem(value, isSelected);
        effectItem.UpdateStartFinish(start, value.TotalTicks);
        return effectItem;
    }

    protected override Dictionary<Effect, long> GetChangeEffectsDuration(Effect effect, long newDuration)
    {
        var changeEffects = new Dictionary<Effect, long>();
        // Only a duration that differs adds an entry, so an unchanged duration returns an empty
        // map.
        if (Math.Abs(effect.TotalTicks - newDuration) > 0)
            changeEffects.Add(effect, newDuration);
        return changeEffects;
    }
}
