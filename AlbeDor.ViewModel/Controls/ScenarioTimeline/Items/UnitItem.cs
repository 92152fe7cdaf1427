/*
 * Timeline block for a playing Unit whose label joins a resource prefix, the unit name and its
 * length in seconds, rounded by the base class to one digit.
 */
using AlbeDor.UI.Strings;
using Unit = AlbeDor.Model.Entities.Playing.Unit;
using AlbeDor.Global;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;

public class UnitItem : TimelineItem
{
    public UnitItem(Unit unit) : base(unit, unit)
    {
    }

    protected override long MinDuration => Helper.MinEffectDuration;

    protected override void UpdateDisplayString()
    {
        var duration = GetDuration();
        _name = $"{Resources.Entity_Unit_en}_{Model.Name}({duration}{Resources.Second})";
    }
}
