/*
 * Undoable command that sets a unit's auto-size flag, with a display name built from the unit's
 * name.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeUnitAutoSize : IAppCommand {
    readonly Unit _model;
	readonly bool _autoSize;

	public ChangeUnitAutoSize(Unit model, bool autoSize) {
		DisplayName = string.Format(Resources.Cmd_ChangeUnitAutoSize, model.Name);
		_model = model;
		_autoSize = autoSize;
	}

    public bool CommandChangesProject => true;
    public string DisplayName { get; set; }

    public void Execute( ) {
        _model.AutoSize = _autoSize;
    }

    public void Undo( ) {
        // Undo writes the negation of the requested flag, not a stored earlier value.
        _model.AutoSize = !_autoSize;
    }
}
