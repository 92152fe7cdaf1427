/*
 * Removes one schedule group from the schedule manager and puts it back on undo, keeping the
 * groups' Index values contiguous. Both directions edit the list from GetScheduleGroups, build new
 * objects from it with PrepareSchedulesToAddOrSaveLoad, then replace all of the manager's objects
 * with them.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class DeleteScheduleGroup : IAppCommand
{
	private readonly ScheduleManager _scheduleManager;
	private readonly LCScheduleGroup _scheduleGroup;
	/// <summary>
	/// Set by Execute; tells Undo whether anything was removed, so a skipped delete is not
	/// reversed.
	/// </summary>
	private bool _isRemoved;

	public DeleteScheduleGroup(ScheduleManager scheduleManager, LCScheduleGroup scheduleGroup)
	{
		this._scheduleManager = scheduleManager;
		this._scheduleGroup = scheduleGroup;
		DisplayName = Resources.Cmd_RemoveScheduleGroup;
	}

	public bool CommandChangesProject => true;
	public string DisplayName { get; set; }

	public void Execute()
	{
		var groups = _scheduleManager.GetScheduleGroups();
		// With only one group left, Execute does nothing, and so does Undo.
		_isRemoved = groups.Any(a => a.Id == _scheduleGroup.Id) && groups.Count > 1;
		if (_isRemoved)
		{
			groups.Remove(_scheduleGroup);

			// Closes the gap: with indexes 0, 1, 2 and group 1 removed, the former group 2 becomes
			// 1.
			foreach (var group in groups.Where(group => group.Index > _scheduleGroup.Index))
			{
				group.Index--;
			}
			var newLcObjectsToAdd = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(groups);
			_scheduleManager.RemoveAllObjects();
			_scheduleManager.AddObjects(newLcObjectsToAdd.Cast<LCObject>().ToArray());
		}
	}

	public void Undo()
	{
		if (!_isRemoved)
			return;
		var groups = _scheduleManager.GetScheduleGroups();

		// Opens the gap again: indexes 0, 1 become 0, 2, the restored group keeps its Index 1, and
		// sorting by Index puts it back between them.
		foreach (var group in groups.Where(group => group.Index >= _scheduleGroup.Index))
		{
			group.Index++;
		}
		groups.Add(_scheduleGroup);
		groups = groups.OrderBy(g => g.Index).ToList();

		var newLcObjectsToAdd = _scheduleManager.PrepareSchedulesToAddOrSaveLoad(groups);
		_scheduleManager.RemoveAllObjects();
		_scheduleManager.AddObjects(newLcObjectsToAdd.Cast<LCObject>().ToArray());
	}
}
