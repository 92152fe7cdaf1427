/*
 * Isolate toggle whose command is an IsolateCmd built over the scene, the selection and the room
 * state. The room state's IsolateChanged event drives IsChecked, and the glyph switches between
 * the isolate-on and isolate-off icons.
 */
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Enums;
using AlbeDor.UI.Strings;
using System;

namespace AlbeDor.ViewModel.MenuVM
{
    public class IsolateButtonVM : CheckButtonVM
    {
        private readonly RoomState _roomState;
        private readonly IsolateCmd _isolateCmd;
        public IsolateButtonVM(SceneManager logicalTree, ISelection selection, RoomState roomState) : base(Resources.ContextMenu_Isolate, MainToolbarIcons.IsolateOff)
        {
            _roomState = roomState;

            // With both icons set, the base IsChecked setter swaps the glyph automatically.
            IconChecked = MainToolbarIcons.IsolateOn;
            IconUnchecked = MainToolbarIcons.IsolateOff;

            _isolateCmd = new IsolateCmd(logicalTree, selection, roomState);
            Command = _isolateCmd;

            roomState.IsolateChanged += OnIsolateChanged;
        }

        public void Reset()
        {
            // Undoes isolation only while it is active, then forces the button unchecked even if
            // no IsolateChanged event follows.
            if (_roomState.Isolate)
                _isolateCmd.Undo();
            IsChecked = false;
        }

        private void OnIsolateChanged(object sender, EventArgs e)
        {
            IsChecked = _roomState.Isolate;
        }
    }
}
