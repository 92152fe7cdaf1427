/*
 * Toggles pivot-point editing through the history command builder and mirrors the room state's
 * pivot-selected flag in the button. The button is enabled only while at most one object is being
 * transformed. Two state events feed IsChecked.
 */
using AlbeDor.Model.Entities;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using System;

namespace AlbeDor.ViewModel.MenuVM
{
    public class PivotSelLevelCheckButtonVM : CheckButtonVM
    {
        private readonly RoomState _state;
        private readonly IModeAnalyzer _analyzer;
        private readonly ISelection _selection;

        public PivotSelLevelCheckButtonVM(Room room, ISelection selection) : base(Resources.PivotPointEditor, MainToolbarIcons.Pivot)
        {
            _selection = selection;
            _state = room.RoomState;
            _analyzer = room.ModeAnalyzer;

            // CanExecute is true for zero or one transformation object and false from two upward.
            Command = new RelayCommand(SelectionLevelToPivotChanged, (object _)=>CanPressPivotSelectionLevel()); 
            UpdateIsChecked();

            _state.ManipTypeSelLevelChanged += OnRoomStateChanged;
            _state.IsPivotSelectedChanged += StateOnIsPivotSelectedChanged;
        }

        private void StateOnIsPivotSelectedChanged(object sender, EventArgs e)
        {
            IsChecked = _state.IsPivotSelected;
        }

        private void SelectionLevelToPivotChanged(object obj)
        {
            // The new value is the inverse of the state, not of the button's IsChecked. IsChecked
            // follows only through the state's events.
            HistoryCommandBuilder.Current.ChangeIsPivotSelected(!_state.IsPivotSelected, _analyzer, _state);
        }

        //Если все открепились, кроме одного 
        private bool CanPressPivotSelectionLevel() => _selection.TransformationObjects.Count <= 1;

        private void OnRoomStateChanged(object sender, RoomStateChangedEventArgs e)
        {
            // Other room-state changes are ignored here.
            if (e.IsPivotSelectionChanged)
                UpdateIsChecked();
        }

        private void UpdateIsChecked()
        {
            IsChecked = _state.IsPivotSelected;
        }

    }
}
