/*
 * Mirrors the room manager's send-commands-to-devices switch in a check button with plugged and
 * unplugged icons. The command writes the switch, and the manager's change event reads it back.
 */
using AlbeDor.Model.Rooms;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.MenuVM
{
    public class SendCommandsToDevicesButtonVm : CheckButtonVM
    {
        private readonly IRoomManager _roomManager;

        public SendCommandsToDevicesButtonVm(IRoomManager roomManager) : base(Resources.SendCommandsToDevices, MainToolbarIcons.UnPlugged)
        {
            _roomManager = roomManager;
            IconChecked = MainToolbarIcons.Plugged;
            IconUnchecked = MainToolbarIcons.UnPlugged;

            IsChecked = roomManager.SendCommandsToDevices;
            Command = new Command(IsCheckedChanged);

            _roomManager.SendCommandsToDevicesChanged += RoomManager_SendCommandsToDevicesChanged;
        }

        private void RoomManager_SendCommandsToDevicesChanged()
        {
            var newValue = _roomManager.SendCommandsToDevices;

            // Assigned only when different, so a change the button itself caused does not set
            // IsChecked again.
            if (IsChecked != newValue)
                IsChecked = newValue;
        }

        private void IsCheckedChanged()
        {
            _roomManager.SendCommandsToDevices = IsChecked;
        }
    }
}
