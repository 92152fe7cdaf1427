/*
 * Undoable command that switches the room state's reference system between the value it held when
 * the command was built and a requested one. It reports that it does not change the project. It
 * can merge with another ChangeReferenceSystem by taking over that command's target value while
 * keeping its own starting value.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class ChangeReferenceSystem : IAppCommand, IGroupable {
    readonly ReferenceSystems _oldValue;
    readonly RoomState _roomState;
	ReferenceSystems _newValue;

	public ChangeReferenceSystem(ReferenceSystems newValue, RoomState roomState) {
        DisplayName = Resources.Cmd_ChangeReferenceSystem;  
        _roomState = roomState;
        _newValue = newValue;
		_oldValue = roomState.ReferenceSystem;
	}

    public bool CommandChangesProject => false;
    public string DisplayName { get; set; }

    public void Execute( ) {
        _roomState.ReferenceSystem = _newValue;
    }

    public void Undo( ) {
        _roomState.ReferenceSystem = _oldValue;
 	}
    public bool CanGroupWithPrevious( IAppCommand command ) {
        // Any ChangeReferenceSystem qualifies; the room state it targets is not compared.
        return command is ChangeReferenceSystem;
    }
    public void GroupWithPrevious( IAppCommand command ) {
        var c = command as ChangeReferenceSystem;
        _newValue = c._newValue;
    }
}
