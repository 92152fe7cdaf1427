/*
 * Timeline block for an Effect whose display text joins a fixed prefix, the effect name in quotes
 * and its length in seconds, with the shared minimum effect duration as its lower bound.
 */
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.UI.Strings;
using AlbeDor.Global;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;

public class EffectItem : TimelineItem
{
    private readonly string _prefix;

    public EffectItem(Effect effect, bool isSelected) : base(effect, effect)
    {
        IsSelected = isSelected;
        _prefix = "effect";
    }

    protected override long MinDuration => Helper.MinEffectDuration;

    protected override void UpdateDisplayString()
    {
        var duration = GetDuration();
        _name = $"{_prefix} - \"{Model.Name}\"({duration}{Resources.Second})";
    }
}
