/*
 * Undoable command that sets a schedule item's looping flag.
 */
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeScheduleIsLooped : IAppCommand {
    readonly LCScheduleItem _scheduleItem;
    readonly bool _isLooped;

	public ChangeScheduleIsLooped(LCScheduleItem scheduleItem, bool isLooped) {
        DisplayName = Resources.Cmd_ChangeScheduleIsLooped;
        _scheduleItem = scheduleItem;
		_isLooped = isLooped;
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute( ) {
        _scheduleItem.IsLooped = _isLooped;
    }

    public void Undo( ) {
        // No earlier value is stored: Undo writes the negation of the requested flag, so a command
        // built with true sets false on undo.
        _scheduleItem.IsLooped = !_isLooped;
    }
}
