/*
 * Adds a schedule to a schedule group as an undoable command, then rebuilds the schedule manager's
 * objects from the updated groups. Execute and Undo both find the target group by Id in the list
 * the manager returns and edit that group's Schedules. They then pass all groups through
 * PrepareSchedulesToAddOrSaveLoad and replace the manager's whole object set with the result.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public class AddScheduleToGroup : IAppCommand
    {
        private readonly ScheduleManager _scheduleManager;
        private readonly LCScheduleGroup _scheduleGroup;
        private readonly LCSchedule _lcSchedule;

        public AddScheduleToGroup(ScheduleManager scheduleManager, LCScheduleGroup scheduleGroup, LCSchedule lcSchedule)
        {
            _scheduleManager = scheduleManager;
            _scheduleGroup = scheduleGroup;
            _lcSchedule = lcSchedule;

            DisplayName = Resources.AddTaskToScheduler;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }


        public void Execute()
        {
            // Every group has IsCurrent cleared first, so after the add only the destination group
            // is marked current. If no group matches the Id, none is marked and nothing is added,
            // but the rebuild below still runs.
            var scheduleGroups = _scheduleManager.GetScheduleGroups();

            foreach (LCScheduleGroup sg in scheduleGroups)
            {
                sg.IsCurrent = false;
            }

            LCScheduleGroup destinationGroup = scheduleGroups.FirstOrDefault(f => f.Id == _scheduleGroup.Id);

            if (destinationGroup != null)
            {
                destinationGroup.IsCurrent = true;
                destinationGroup.Schedules.Add(_lcSchedule);
            }

            // The schedule list is built from the edited groups before RemoveAllObjects; its items
            // are then cast to LCObject and added back as the new full set.
            var schedules = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(scheduleGroups);

            _scheduleManager.RemoveAllObjects();

            _scheduleManager.AddObjects(schedules.Cast<LCObject>().ToArray());
        }

        public void Undo()
        {
            var scheduleGroups = _scheduleManager.GetScheduleGroups();

            LCScheduleGroup destinationGroup = scheduleGroups.FirstOrDefault(f => f.Id == _scheduleGroup.Id);

            // Undo rebuilds only when the group is found; if the group is missing, Undo changes
            // nothing.
            if (destinationGroup != null)
            {
                destinationGroup.Schedules.Remove(_lcSchedule);

                var schedules = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(scheduleGroups);

                _scheduleManager.RemoveAllObjects();

                _scheduleManager.AddObjects(schedules.Cast<LCObject>().ToArray());
            }
        }
    }
}
