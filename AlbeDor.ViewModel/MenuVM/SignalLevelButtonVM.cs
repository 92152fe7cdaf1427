/*
 * Shows the room manager's signal level, a 0 to 1 fraction, on a 0 to 100 slider. A level of 0.35
 * appears as 35, and moving the slider to 60 stores 0.6.
 */
using AlbeDor.Model.Rooms;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.MenuVM
{
    public class SignalLevelButtonVM : SliderButtonVm
    {
        private readonly IRoomManager _roomManager;

        public SignalLevelButtonVM(IRoomManager roomManager) : base(Resources.SignalLevel, 0, 100, roomManager.SignalLevel * 100f)
        {
            _roomManager = roomManager;

            _roomManager.SignalLevelChanged += RoomManager_SignalLevelChanged;

            Command = new RelayCommand(x => SignalLevelChanged((float)x));
        }

        private void RoomManager_SignalLevelChanged(float signalLevel)
        {
            // The tolerance stops an echo: if the manager reports back 0.6 just after the slider
            // sent it, 0.6 × 100 matches 60 and CurrentValue is not set again.
            if (Math.Abs(CurrentValue - signalLevel * 100f) > 0.001f)
                CurrentValue = signalLevel * 100f;
        }

        private void SignalLevelChanged(float signalLevel)
        {
            _roomManager.SignalLevel = signalLevel / 100f;
        }
    }
}
