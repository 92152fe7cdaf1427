/*
 * Toggle for the room manager's lamp first-pixel highlight. A click copies IsChecked to
 * HighlightLampFirstPixel, and the change event copies the value back.
 */
using AlbeDor.Model.Rooms;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.MenuVM
{
    public class HighlightLampFirstPixelButtonVm : CheckButtonVM
    {
        private readonly IRoomManager _roomManager;

        public HighlightLampFirstPixelButtonVm(IRoomManager roomManager) : base(Resources.HighlightLampFirstPixel, MainToolbarIcons.HighlightLampFirstPixel)
        {
            _roomManager = roomManager;
            Command = new RelayCommand(OnHighlightLampFirstPixel);
            // There is no initial sync, so IsChecked stays false until the first change event
            // arrives.
            _roomManager.HighlightLampFirstPixelChanged += RoomManager_HighlightLampFirstPixelChanged;
        }

        private void RoomManager_HighlightLampFirstPixelChanged(bool highlight)
        {
            IsChecked = highlight;
        }

        private void OnHighlightLampFirstPixel(object obj)
        {
            _roomManager.HighlightLampFirstPixel = IsChecked;
        }
    }
}
