/*
 * Ties a check button to whether the room state's positioning type is magnification. The command
 * maps checked to Magnification and unchecked to Positioning. The state's change event re-reads
 * the type into IsChecked.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Rooms;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using System;

namespace AlbeDor.ViewModel.MenuVM
{
    public class MagnificationCheckButtonVM : CheckButtonVM
    {
        private readonly RoomState _state;

        public MagnificationCheckButtonVM(RoomState state)
            : base(Resources.Magnification, MainToolbarIcons.Magnification)
        {
            _state = state;
            Command = new RelayCommand(PositioningTypeChanged);

            UpdateIsChecked();

            _state.PositioningTypeChanged += OnPositioningTypeChanged;
        }

        private void UpdateIsChecked()
        {
            // Any type other than Magnification, not only Positioning, shows as unchecked.
            IsChecked = _state.PositioningType == PositioningTypes.Magnification;
        }

        private void OnPositioningTypeChanged(object sender, EventArgs e)
        {
            UpdateIsChecked();
        }

        private void PositioningTypeChanged(object obj)
        {
            // Unchecking always selects Positioning, whatever type was set before magnification.
            _state.PositioningType = IsChecked == true ? PositioningTypes.Magnification : PositioningTypes.Positioning;
        }
    }
}
