/*
 * Toggle for the room manager's 3D grid visibility. Grid3DVisibilityChanged keeps IsChecked in
 * sync, and a click writes IsChecked back.
 */
using AlbeDor.Model.Rooms;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.MenuVM
{
    public class GridVisibilityButtonVM : CheckButtonVM
    {
        private readonly IRoomManager _roomManager;

        public GridVisibilityButtonVM(IRoomManager roomManager) : base(Resources.Primary3DGridVisible, MainToolbarIcons.Grid)
        {
            _roomManager = roomManager;
            // The command is unavailable while fake colors are in use.
            Command = new RelayCommand(GridVisibilityChanged, _ =>
            {
                return !_roomManager.UseFakeColors;
            });
            // Syncs the state once at construction, so the button matches the current grid state
            // before any event.
            UpdateIsChecked();
            roomManager.Grid3DVisibilityChanged += UpdateIsChecked;
        }

        private void UpdateIsChecked()
        {
            IsChecked = _roomManager.Grid3DVisibility;
        }

        private void GridVisibilityChanged(object obj)
        {
            _roomManager.Grid3DVisibility = IsChecked;
        }
    }
}
