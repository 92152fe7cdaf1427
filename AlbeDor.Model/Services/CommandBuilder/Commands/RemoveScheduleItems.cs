/*
 * Undoable command that removes schedule items through the schedule manager and adds the same
 * items back on undo. The list is held by reference and copied to an array on each call, so
 * Execute and Undo act on whatever the list contains at that moment.
 */
using System;
using System.Collections.Generic;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class RemoveScheduleItems : IAppCommand
    {
        private readonly ScheduleManager _manager;
        private List<LCScheduleItem> _scheduleItems;

        public RemoveScheduleItems(ScheduleManager manager, List<LCScheduleItem> scheduleItems)
        {
            DisplayName = Resources.Cmd_RemoveScheduledTasks;
            // Only the manager is null-checked. A null item list fails later, when Execute or Undo
            // calls ToArray on it.
            _manager = manager ?? throw new ArgumentNullException(nameof(manager));
            _scheduleItems = scheduleItems;
        }

        public bool CommandChangesProject => true;
        public string DisplayName { get; set; }

        public void Execute()
        {
            _manager.RemoveObjects(_scheduleItems.ToArray());
        }

        public void Undo()
        {
            _manager.AddObjects(_scheduleItems.ToArray());
        }
    }
}
