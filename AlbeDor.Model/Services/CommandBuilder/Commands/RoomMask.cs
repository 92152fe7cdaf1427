/*
 * Sets the room's manipulation type, its pivot-selected flag and the current selection together as
 * one undoable step that does not mark the project as changed. The constructor records the room
 * state's present values as the state to undo to. Execute snapshots the current selection, applies
 * the new selection and room values, and then raises the room state's notification. Undo applies
 * the saved values and selection before notifying. The groupable subclass lets a run of these
 * commands collapse into one.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.Model.Tools;
using System.Collections.Generic;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
	public class RoomMask : IAppCommand
	{
		private readonly ISelection _selection;
		protected bool _isPivotSelected;
		protected ManipulationTypes _manipulationType;
		protected IEnumerable<LCObject> _newSelection;
		protected SelectionOption _cleanOldSelection;

		private bool _oldIsPivotSelected;
		private ManipulationTypes _oldManipulationType;
		private RoomState _roomState;
		private LCObject[] _oldSelection;

		public RoomMask(ISelection selection, RoomState roomState, ManipulationTypes manipulationType, bool isPivotSelected,
			IEnumerable<LCObject> newSelection = null, SelectionOption cleanOldSelection = SelectionOption.New, string displayName = null)
		{
			// This call must come before the assignments below, because it also writes
			// _manipulationType and _isPivotSelected from the room state and the passed values
			// then overwrite them.
			SetRoomStateParams(roomState);
			_manipulationType = manipulationType;
			_isPivotSelected = isPivotSelected;
			_newSelection = newSelection;
			_cleanOldSelection = cleanOldSelection;
			DisplayName = displayName;
			_selection = selection;
		}

		public bool CommandChangesProject => false;
		public string DisplayName { get; set; }

		private void SetRoomStateParams(RoomState roomState)
		{
			_roomState = roomState;
			_isPivotSelected = _roomState.IsPivotSelected;
			_manipulationType = _roomState.ManipulationType;
			_oldIsPivotSelected = _roomState.IsPivotSelected;
			_oldManipulationType = _roomState.ManipulationType;
		}

		public void Execute()
		{
			// The selection to undo to is captured here, when the command runs, not in the
			// constructor.
			_oldSelection = new LCObject[_selection.Objects.Count];
			_selection.Objects.CopyTo(_oldSelection);
			_selection.Update(_newSelection, _cleanOldSelection);	
			RoomStateChangedEventArgs args = _roomState.SetValues(_manipulationType, _isPivotSelected);
			// In both Execute and Undo, Notify runs last, after the selection and the room values
			// are already updated.
			_roomState.Notify(args);
		}

		public void Undo()
		{
			RoomStateChangedEventArgs args = _roomState.SetValues(_oldManipulationType, _oldIsPivotSelected);
			_selection.Update(_oldSelection, SelectionOption.New);
			_roomState.Notify(args);
		}
	}
	public class RoomMaskGroupable : RoomMask, IGroupable
	{
		public RoomMaskGroupable(ISelection tree, RoomState roomState, ManipulationTypes manipulationType, bool isPivotSelected,
			IEnumerable<LCObject> newSelection = null, SelectionOption cleanOldSelection = SelectionOption.New, string displayName = null)
			: base(tree, roomState, manipulationType, isPivotSelected, newSelection, cleanOldSelection, displayName) { }

		public bool CanGroupWithPrevious(IAppCommand command)
		{
			// Any two commands of this type can merge, whatever their values.
			return command is RoomMaskGroupable;
		}

		public void GroupWithPrevious(IAppCommand command)
		{
			if (command is not RoomMaskGroupable roomMaskCommand)
				return;
			// The target mode, pivot flag, selection and selection option are taken from the
			// passed command. The old room values that this command's constructor captured are
			// left unchanged.
			_isPivotSelected = roomMaskCommand._isPivotSelected;
			_manipulationType = roomMaskCommand._manipulationType;
			_newSelection = roomMaskCommand._newSelection;
			_cleanOldSelection = roomMaskCommand._cleanOldSelection;
		}
	}
}
