/*
 * Presents a scenario task as a tree node that accepts units by paste and sorts among sibling
 * tasks by its index in the owning scenario. It also reorders its children when the task's start
 * positions change. The owning scenario is cached at construction and refreshed by
 * OnParentChanged. The SequenceChanged subscription made in the constructor is released in
 * UnsubscribeFromAllEvents.
 */
using AlbeDor.Model.Entities.Playing;
using System;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Enums;
using DevExpress.Mvvm.Native;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items;

public class ScenarioTaskTreeItem : PlayingEntityWithRasterTreeItem, IPasteEntity, IDrag, IDrop
{
    private Scenario _parent;
    private readonly ScenarioTask _task;
    private readonly AddUnitCmd _addUnitCmd;

    public ScenarioTaskTreeItem(ScenarioTask obj, FilterType filterType, ScenarioManager scenarioManager) : base(obj, TreeIcons.Task, filterType)
    {
        // A task whose parent is not a Scenario cannot be shown here, so construction fails at
        // once.
        _parent = obj.Parent as Scenario ?? throw new Exception();
        _task = obj;
        _addUnitCmd = new AddUnitCmd(scenarioManager);
        _task.SequenceChanged += OnSequenceChanged;
    }

    public override bool EnableAddColumn => true;

    public override string DisplayName => "Task " + _task.Name;

    public override bool CanCopy => true;

    public override bool CanCut => CanCopy;

    public bool CanDrag(bool isCopy)
    {
        return false;
    }

    public bool CanDrop(object entity, bool isCopy)
    {
        return false;
    }

    public bool CanPaste(LCObject[] entities, bool isCopy)
    {
        // A move, as opposed to a copy, is refused when any entity already belongs to this task.
        // An empty array passes both checks and returns true.
        if (!isCopy && entities.Any(a => a.ParentId == _task.Id)) return false;
        return entities.All(a => a is Unit);
    }

    public void Drop(object entity, bool isCopy, string prefix)
    {
        HistoryCommandBuilder.Current.AddEntitiesToTask(_task, [(LCObject)entity], isCopy);
    }

    public void Paste(LCObject[] entities, bool isCopy)
    {
        HistoryCommandBuilder.Current.AddEntitiesToTask(_task, entities, isCopy);
    }


    protected override void CreateChild(object obj)
    {
        // The obj argument is ignored, and the command always runs against this task.
        _addUnitCmd.Execute(_task);
    }

    public override bool TryCompareTo(ITreeItemComparable item, out int result)
    {
        result = 0;
        ScenarioTaskTreeItem objItem;
        // Items with another parent or of another type are not compared, so result stays 0 and
        // false is returned.
        if (ParentId != item.ParentId || (objItem = item as ScenarioTaskTreeItem) == null) return false;
        // Order follows the position in the scenario's collection: indices 2 and 5 give -1, and
        // equal indices leave 0.
        var myIndex = _parent.GetCollectionIndex(Id);
        var objIndex = _parent.GetCollectionIndex(objItem.Id);
        if (myIndex > objIndex) result = 1;
        else if (myIndex < objIndex) result = -1;
        return true;
    }

    public override void UnsubscribeFromAllEvents()
    {
        _task.SequenceChanged -= OnSequenceChanged;
        base.UnsubscribeFromAllEvents();
    }

    protected override void OnParentChanged()
    {
        if (Context is IPlayingEntity entity && (entity.Parent as Scenario) is { } parent)
        {
            _parent = parent;
            return;
        }

        // Reached when the context is not a playing entity or its parent is not a Scenario.
        throw new ArgumentNullException("ScenarioTaskTreeItem: parent is null");
    }

    private void OnSequenceChanged(object sender, AlbeDor.Model.Utils.CustomEventArgs.SequenceEventArgs e)
    {
       // Only changes limited to start positions trigger a reorder, and other sequence changes
       // leave the children as they are.
       if(e.IsChangeStartsOnly) ChangeChildrenOrder();
    }
}
