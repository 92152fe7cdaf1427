/*
 * Undoable command that replaces a schedule item's selected week days and, on undo, restores the
 * whole previous value read at construction.
 */
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeScheduleDayType : IAppCommand {
    readonly LCScheduleItem _scheduleItem;
    readonly WeekDays _dayType,_oldDayType;

	public ChangeScheduleDayType(LCScheduleItem scheduleItem, WeekDays dayType) {
        DisplayName = Resources.Cmd_ChangeScheduleDayType;
        _scheduleItem = scheduleItem;
		_dayType = dayType;
		// The full previous value is stored, so Undo puts it back by plain assignment.
		_oldDayType = _scheduleItem.SelectedWeekDays;
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute( ) {
        _scheduleItem.SelectedWeekDays = _dayType;
    }

    public void Undo( ) {
        _scheduleItem.SelectedWeekDays = _oldDayType;
    }
}
