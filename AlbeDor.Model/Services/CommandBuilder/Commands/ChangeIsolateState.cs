/*
 * Command that toggles a room state's isolate flag and reports that it does not change the
 * project.
 */
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{

    public class ChangeIsolateState : IAppCommand
    {
        private readonly RoomState _roomState;

        public ChangeIsolateState(RoomState roomState)
        {
            _roomState = roomState;
            DisplayName = UI.Strings.Resources.Cmd_ChangeObjectsIsolate;
        }

        public bool CommandChangesProject => false;
        public string DisplayName { get; set; }

        public void Execute()
        {
            Change();
        }

        public void Undo()
        {
            Change();
        }

        /// <summary>
        /// Execute and Undo both flip the flag, so they cancel out only when they are called in
        /// alternation.
        /// </summary>
        private void Change()
        {
            _roomState.Isolate = !_roomState.Isolate;
        }
    }
}
