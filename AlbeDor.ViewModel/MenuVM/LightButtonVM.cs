/*
 * Keeps a toolbar check button and its light-on or light-off glyph in step with the room manager's
 * light switch in both directions. The button's command writes the manager, and the manager's
 * LightOnOffChanged event reads the value back into the button.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Rooms;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.MenuVM
{
    public class LightButtonVM : CheckButtonVM
    {
        private readonly IRoomManager _roomManager;

        public LightButtonVM(IRoomManager roomManager) : base(Resources.Light, MainToolbarIcons.LightOn)
        {
            _roomManager = roomManager;
            Command = new RelayCommand(LightChanged);
            UpdateIsChecked();
            roomManager.LightOnOffChanged += UpdateIsChecked;
        }

        /// <summary>
        /// Any Light value other than On shows as unchecked with the off glyph.
        /// </summary>
        private void UpdateIsChecked()
        {
            IsChecked = _roomManager.LightOnOff == CommonEntities.Enums.Light.On;
            Glyph = IsChecked == true ? MainToolbarIcons.LightOn : MainToolbarIcons.LightOff;
        }

        private void LightChanged(object obj)
        {
            _roomManager.LightOnOff = IsChecked == true ? CommonEntities.Enums.Light.On : CommonEntities.Enums.Light.Off;
            Glyph = IsChecked == true ? MainToolbarIcons.LightOn : MainToolbarIcons.LightOff;
        }
    }
}
