/*
 * Undoable command that sets a unit's local duration in ticks and restores the tick count the unit
 * had when the command was built.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeUnitLocalDuration : IAppCommand {
    readonly Unit _model;
	readonly long _newValue;
	readonly long _oldValue;

	public ChangeUnitLocalDuration(Unit model, long newValue) {
        DisplayName = Resources.Cmd_ChangeUnitDuration;  
        _model = model;
		_newValue = newValue;
		// The previous tick count is taken at construction, not at Execute.
		_oldValue = model.LocalTotalTicks;
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute() {
		_model.LocalTotalTicks = _newValue;
    }

    public void Undo() {
		_model.LocalTotalTicks = _oldValue;
 	}
}
