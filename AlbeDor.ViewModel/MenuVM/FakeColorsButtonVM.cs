/*
 * Toggle that mirrors the room manager's UseFakeColors flag and shows a light-on or light-off
 * glyph. A click writes the flag, and UseFakeColorsChanged writes it back into IsChecked.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Rooms;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.MenuVM
{
    public class FakeColorsButtonVM : CheckButtonVM
    {
        private readonly IRoomManager _roomManager;

        public FakeColorsButtonVM(IRoomManager roomManager) : base(Resources.FakeColors, MainToolbarIcons.None)
        {
            _roomManager = roomManager;

            Command = new RelayCommand(LightChanged, _ => 
            {
                // Enabled only while the room's LightOnOff is Light.Off.
                return _roomManager.LightOnOff == Light.Off;
            });

            // Syncs the state once at construction, before subscribing, so the button starts
            // matching the room manager.
            UseFakeColorsChanged();
            roomManager.UseFakeColorsChanged += UseFakeColorsChanged;
        }

        private void UseFakeColorsChanged()
        {
            IsChecked = _roomManager.UseFakeColors;
            // IconChecked and IconUnchecked are not set here, so the glyph is swapped by hand.
            Glyph = IsChecked ? MainToolbarIcons.LightOn : MainToolbarIcons.LightOff;
        }

        private void LightChanged(object obj)
        {
            // Copies the current IsChecked into the room manager, which can then raise
            // UseFakeColorsChanged back into this class.
            _roomManager.UseFakeColors = IsChecked;
            Glyph = IsChecked ? MainToolbarIcons.LightOn : MainToolbarIcons.LightOff;
        }
    }
}
