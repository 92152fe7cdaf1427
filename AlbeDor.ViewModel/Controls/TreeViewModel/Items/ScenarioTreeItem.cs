/*
 * Presents a scenario as a tree node that accepts scenario tasks by paste and creates new tasks.
 * Both actions go through HistoryCommandBuilder.Current.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using System.Linq;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items;

public class ScenarioTreeItem : PlayingEntityWithRasterTreeItem, IPasteEntity, IDrop
{
    private readonly Scenario _scenario;

    public ScenarioTreeItem(Scenario scenario, FilterType filterType) : base(scenario, TreeIcons.Scenario, filterType)
    {
        _scenario = scenario;
    }

    public override string DisplayName => "Scenario \"" + _scenario.Name + "\"";

    public override bool EnableAddColumn => true;

    public override bool CanCopy => true;

    public bool CanDrop(object entity, bool isCopy)
    {
        return false;
    }

    public bool CanPaste(LCObject[] entities, bool isCopy)
    {
        // Moving tasks that already belong to this scenario is refused, while copying them is
        // allowed. An empty array returns true.
        if (!isCopy && entities.Any(a => a.ParentId == _scenario.Id)) return false;
        return entities.All(a => a is ScenarioTask);
    }

    public void Drop(object entity, bool isCopy, string prefix)
    {

    }

    public void Paste(LCObject[] entities, bool isCopy)
    {
        // OfType drops anything that is not a ScenarioTask, although CanPaste already requires
        // every entity to be one.
        HistoryCommandBuilder.Current.AddTasksToScenario(_scenario, entities.OfType<ScenarioTask>().ToArray(), isCopy);
    }

    protected override void CreateChild(object obj)
    {
        // The obj argument is ignored, and a new task is always added to this scenario.
        HistoryCommandBuilder.Current.AddScenarioTask(_scenario);
    }
}
