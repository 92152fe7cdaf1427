/*
 * Removes chosen items from one schedule inside one schedule group and adds them back on undo. The
 * group and schedule are looked up by Id in the current groups list rather than used through the
 * stored references, and after each edit the manager's objects are rebuilt from that list and
 * replaced wholesale.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class DeleteScheduleItems : IAppCommand
{
	private readonly ScheduleManager _scheduleManager;
	private readonly LCScheduleGroup _scheduleGroup;
	private readonly LCSchedule _lcSchedule;
	/// <summary>
	/// The items as passed in; Execute removes these same objects and Undo adds them back.
	/// </summary>
	private List<LCScheduleItem> _scheduleItems;

	public DeleteScheduleItems(ScheduleManager scheduleManager, LCScheduleGroup lcGroup,
	LCSchedule lcSchedule, List<LCScheduleItem> scheduleItems)
	{
		this._scheduleManager = scheduleManager;
		this._scheduleItems = scheduleItems;
		this._lcSchedule = lcSchedule;
		this._scheduleGroup = lcGroup;
		DisplayName = Resources.Cmd_RemoveScheduledTasks;
	}

	public bool CommandChangesProject => true;
	public string DisplayName { get; set; }

	public void Execute()
	{
		var groups = _scheduleManager.GetScheduleGroups();
		var findGroup = groups.FirstOrDefault(f => f.Id == _scheduleGroup.Id);
		if (findGroup != null)
		{
			LCSchedule findSchedule = findGroup.Schedules.FirstOrDefault(f => f.Id == _lcSchedule.Id);

			if (findSchedule != null)
			{
				foreach (LCScheduleItem item in _scheduleItems)
				{
					findSchedule.ScheduleItems.Remove(item);
				}
			}
		}
		// The rebuild runs even when the group or schedule was not found, so the manager's objects
		// are then regenerated from unchanged groups.
		var newLcObjectsToAdd = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(groups);
		_scheduleManager.RemoveAllObjects();
		_scheduleManager.AddObjects(newLcObjectsToAdd.Cast<LCObject>().ToArray());
	}

	public void Undo()
	{
		var groups = _scheduleManager.GetScheduleGroups();

		var findGroup = groups.FirstOrDefault(f => f.Id == _scheduleGroup.Id);
		var findSchedule = findGroup?.Schedules.FirstOrDefault(f => f.Id == _lcSchedule.Id);
		// Items are added back only when the group and schedule still exist; otherwise nothing is
		// added, but the rebuild below still runs.
		if (findSchedule != null)
		{
			foreach (LCScheduleItem item in _scheduleItems)
			{
				findSchedule.ScheduleItems.Add(item);
			}
		}
		var newLcObjectsToAdd = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(groups);
		_scheduleManager.RemoveAllObjects();
		_scheduleManager.AddObjects(newLcObjectsToAdd.Cast<LCObject>().ToArray());
	}
}
