/*
 * Undoable command that sets a schedule item's specified date and time and restores the value the
 * item held when the command was created.
 */
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeScheduleDateTime : IAppCommand {
    readonly LCScheduleItem _scheduleItem;
    readonly DateTime _dateTime, _oldDateTime;

	public ChangeScheduleDateTime(LCScheduleItem scheduleItem, DateTime dateTime) {
        DisplayName = Resources.Cmd_ChangeScheduleDateTime;  
        _scheduleItem = scheduleItem;
		_dateTime = dateTime;
		// Captured at construction, so the command must be built before the item is changed by
		// other means.
		_oldDateTime = _scheduleItem.SpecifiedDateTime;
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }
 
    public void Execute( ) {
        _scheduleItem.SpecifiedDateTime = _dateTime;
    }

    public void Undo( ) {
        _scheduleItem.SpecifiedDateTime = _oldDateTime;
    }
}
