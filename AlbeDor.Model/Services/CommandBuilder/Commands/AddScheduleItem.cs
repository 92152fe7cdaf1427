/*
 * Adds an item to one schedule of one group as an undoable command. Groups and schedules are
 * matched by Id in the list from GetScheduleGroups. After each change the manager is reloaded:
 * PrepareSchedulesToAddOrSaveLoad converts the groups, RemoveAllObjects is called, and AddObjects
 * loads the result.
 */
using System.Linq;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class AddScheduleItem : IAppCommand
    {
        private readonly ScheduleManager _scheduleManager;
        private readonly LCScheduleGroup _scheduleGroup;
        private readonly LCSchedule _lcSchedule;
        private readonly LCScheduleItem _scheduleItem;

        public AddScheduleItem(ScheduleManager scheduleManager, LCScheduleItem scheduleItem, LCScheduleGroup lcGroup, LCSchedule lcSchedule)
        {
            _scheduleManager = scheduleManager;
            _scheduleItem = scheduleItem;
            _lcSchedule = lcSchedule;
            _scheduleGroup = lcGroup;
            DisplayName = UI.Strings.Resources.AddTaskToScheduler;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            var groups = _scheduleManager.GetScheduleGroups();

            // All groups are cleared first, so after Execute only the target group, if found, is
            // current.
            foreach (var group in groups)
            {
                group.IsCurrent = false;
            }

            var lcScheduleGroup = groups.FirstOrDefault(f => f.Id == _scheduleGroup.Id);

            // If no group has the stored Id, no group is current and nothing is added, yet the
            // reload below still runs.
            if (lcScheduleGroup != null)
            {
                lcScheduleGroup.IsCurrent = true;

                foreach (var lcSchedule in lcScheduleGroup.Schedules)
                {
                    lcSchedule.IsSelected = false;
                }

                // Within the target group only the matching schedule ends up selected; if none
                // matches, the item is not added and no schedule in that group is selected.
                var schedule = lcScheduleGroup.Schedules.FirstOrDefault(f => f.Id == _lcSchedule.Id);
                schedule?.ScheduleItems.Add(_scheduleItem);
                if (schedule != null)
                {
                    schedule.IsSelected = true;
                }
            }

            var schedules = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(groups);
            _scheduleManager.RemoveAllObjects();
            _scheduleManager.AddObjects(schedules.Cast<AlbeDor.Model.Entities.Base.LCObject>().ToArray());
        }

        public void Undo()
        {
            var groups = _scheduleManager.GetScheduleGroups();

            var lcScheduleGroup =  groups.FirstOrDefault(f => f.Id == _scheduleGroup.Id);

            if (lcScheduleGroup != null)
            {
                var lcSchedule = lcScheduleGroup.Schedules.FirstOrDefault(f => f.Id == _lcSchedule.Id);
                // A missing group or schedule is skipped, and the reload below still runs.
                lcSchedule?.ScheduleItems.Remove(_scheduleItem);
            }

            var schedules = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(groups);
            _scheduleManager.RemoveAllObjects();
            _scheduleManager.AddObjects(schedules.Cast<AlbeDor.Model.Entities.Base.LCObject>().ToArray());
        }
    }
}
