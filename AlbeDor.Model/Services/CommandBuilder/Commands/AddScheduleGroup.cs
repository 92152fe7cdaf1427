/*
 * Adds a schedule group as an undoable command. Execute and Undo both edit the list from
 * GetScheduleGroups and then reload the manager: PrepareSchedulesToAddOrSaveLoad turns the groups
 * into objects, RemoveAllObjects is called, and AddObjects loads the result.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class AddScheduleGroup : IAppCommand
    {
        private readonly ScheduleManager _scheduleManager;
        private readonly LCScheduleGroup _scheduleGroup;

        public AddScheduleGroup(ScheduleManager scheduleManager, LCScheduleGroup scheduleGroup)
        {
            _scheduleManager = scheduleManager;
            _scheduleGroup = scheduleGroup;
            DisplayName = Resources.Cmd_AddGroupToScheduler;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            var lcScheduleGroups = _scheduleManager.GetScheduleGroups();
            foreach (var lcScheduleGroup in lcScheduleGroups)
            {
                // Existing groups are reset to not current; the appended group keeps whatever
                // IsCurrent value it was built with.
                lcScheduleGroup.IsCurrent = false;
            }
            lcScheduleGroups.Add(_scheduleGroup);
            var schedules = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(lcScheduleGroups);
            _scheduleManager.RemoveAllObjects();
            _scheduleManager.AddObjects(schedules.Cast<AlbeDor.Model.Entities.Base.LCObject>().ToArray());
        }

        public void Undo()
        {
            var lcScheduleGroups = _scheduleManager.GetScheduleGroups();
            // With one group or none, Undo changes nothing. Otherwise, e.g. groups A, B and the
            // added C become A and B, and A, at index 0, is marked current.
            if(lcScheduleGroups.Count > 1)
            {
                lcScheduleGroups.Remove(_scheduleGroup);
                lcScheduleGroups[0].IsCurrent = true;
                var schedules = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(lcScheduleGroups);
                _scheduleManager.RemoveAllObjects();
                _scheduleManager.AddObjects(schedules.Cast<AlbeDor.Model.Entities.Base.LCObject>().ToArray());
            }
        }
    }
}
