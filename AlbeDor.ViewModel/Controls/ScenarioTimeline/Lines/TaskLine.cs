/*
 * Binds the generic sequence row to a scenario task whose entries are units, draws each unit as a
 * UnitItem, and keeps the base class's border limits.
 */
using AlbeDor.Model;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;

/// <summary>
/// Представляет трек в таймлайне
/// </summary>
public class TaskLine : SequenceTimeline<Unit, ScenarioTask>
{
    public TaskLine(
        ScenarioTask model,
        ScenarioManager scenarioManager)
        : base(model, scenarioManager)
    {
    }
    /// <summary>
    /// Both limit overrides only delegate to the base class.
    /// </summary>
    public override void CalculateMinMaxForFinish(ITimelineItem path, out long minFinish, out long maxFinish)
    {
        base.CalculateMinMaxForFinish(path, out minFinish, out maxFinish);
    }

    public override void CalculateMinMaxForStart(ITimelineItem path, out long minStart, out long maxStart)
    {
        base.CalculateMinMaxForStart(path, out minStart, out maxStart);
    }

    /// <summary>
    /// Rise and fade times are read straight from the task model.
    /// </summary>
    public override long FadeTime => _model.FadeTime;

    public override long RiseTime => _model.RiseTime;

    protected override TimelineItem CreateItem(
        Unit value,
        long start,
        bool isSelected = false)
    {
        // isSelected is ignored; the item starts at start and spans the unit's total ticks.
        TimelineItem newItem = new UnitItem(value);
        newItem.UpdateStartFinish(start, value.TotalTicks);
        return newItem;
    }

    protected override Dictionary<Effect, long> GetChangeEffectsDuration(
        Unit unit,
        long newDuration)
    {
        // An empty map means border drags on this row never change effect durations; only starts
        // and transitions are recorded.
        return new Dictionary<Effect, long>();
    }
}
