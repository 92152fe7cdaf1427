/*
 * Represents a unit in the tree, placed under the scenario task that owns it. It accepts tracks by
 * paste or drop and hands each one to HistoryCommandBuilder to be added to the unit. Creating a
 * child runs AddNewTrackCmd on the unit. Sibling units are ordered by their start time in the
 * parent task. The parent task is captured at construction and re-read when the parent changes.
 * UnsubscribeFromAllEvents clears every reference.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ShaderEffects.Decorators.Attached;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Enums;
using AlbeDor.Model.Interfaces;
using System;
using System.Linq;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class UnitTreeItem : PlayingEntityWithRasterTreeItem, IPasteEntity, IDrag, IDrop
    {

        private ScenarioTask _parent;
        private Unit _unit;
        private AddNewTrackCmd _addNewTrackCmd;
        public UnitTreeItem(Unit item, FilterType filterType, ScenarioManager scenarioManager) : base(item, TreeIcons.Unit, filterType)
        {
            // A unit whose parent is not a ScenarioTask is refused by throwing at construction.
            _parent = item.Parent as ScenarioTask ?? throw new Exception();
            _unit = item;
            _addNewTrackCmd = new AddNewTrackCmd(scenarioManager);
        }

        public override string DisplayName => $"Unit {_unit?.Name}";

        public override bool CanCopy => true;

        public override bool CanCut => CanCopy;

        public override bool EnableAddColumn => true;

        /// <summary>
        /// A move is refused if any entity already belongs to this unit. Otherwise every entity
        /// must be a Track. An empty array passes, because All is true on no elements.
        /// </summary>
        public bool CanPaste(LCObject[] entities, bool isCopy) => !isCopy && entities.Any(a=> a.ParentId == _unit.Id) ? false : entities.All(a=> a is Track);

        public bool CanDrag(bool isCopy) => true;

        public void Paste(LCObject[] entities, bool isCopy)
        {
            HistoryCommandBuilder.Current.AddEntitiesToUnit(_unit, entities, isCopy, -1);
        }

        public bool CanDrop(object entity, bool isCopy)
        {
            if(entity is Track track)
            {
                if (isCopy)
                    return true;
                
                // Moving a track into the unit that already holds it is refused, but copying it
                // there is allowed.
                return track.Parent != _unit;
            }
            return false;
        }

        public void Drop(object entity, bool isCopy, string prefix)
        {
            // The as-cast gives null for anything other than a Track, which CanDrop rejects.
            HistoryCommandBuilder.Current.AddEntitiesToUnit(_unit, new LCObject[] { entity as Track }, isCopy, -1);
        }

        protected override void CreateChild(object obj)
        {
            _addNewTrackCmd?.Execute(_unit);
        }

        public override bool TryCompareTo(ITreeItemComparable item, out int result)
        {
            result = 0;
            // Only sibling units under the same parent can be compared. Any other item reports no
            // ordering.
            if (_parent == null || ParentId != item.ParentId || item is not UnitTreeItem comparer)
                return false;

            var thisItemTime = _parent.GetStartOfPlayItem(Id);
            var itemTime = _parent.GetStartOfPlayItem(comparer.Id);

            // Items are ordered by start time in the task: a start of 500 against 200 gives 1, and
            // equal starts leave 0.
            if (thisItemTime > itemTime)
                result = 1;
            else if (thisItemTime < itemTime)
                result = -1;

            return true;
        }

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            _parent = null;
            _unit = null;
            _addNewTrackCmd = null;
        }

        protected override void OnParentChanged()
        {
            if (Context is IPlayingEntity effect)
                if (effect.Parent is ScenarioTask task)
                {
                    _parent = task;
                    return;
                }

            // Units must sit under a ScenarioTask, so any other parent is treated as an error.
            throw new ArgumentNullException("UnitTreeItem: parent is null");
        }
    }
}
