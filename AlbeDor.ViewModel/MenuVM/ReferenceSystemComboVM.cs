/*
 * Lists every ReferenceSystems value in a combo and keeps it in step with the room state's
 * reference system. A user pick goes through the SelectItem setter, which asks the history command
 * builder to change the state. A state change comes back through ReferenceSystemChanged and moves
 * the selection with _update cleared, so no command is built.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Global;
using AlbeDor.Model.Rooms;
using AlbeDor.UI.Strings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using HistoryCommandBuilder = AlbeDor.Model.Services.CommandBuilder.HistoryCommandBuilder;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ReferenceSystemComboVM : ComboBoxVM
    {
        private readonly RoomState _state;
        /// <summary>
        /// True except while the selection is being moved to match the state.
        /// </summary>
        private bool _update;
        public ReferenceSystemComboVM(RoomState state) : base(Resources.CoordinateReferenceSystem, new List<object>())
        {
            _update = true;
            _state = state;
            var items = Helper.GetEnumValues<ReferenceSystems>().Select(a => new ComboEnumItemVM(a, true)).ToList();

            ItemsSource = new ObservableCollection<object>(items);
            // Set on the field so that construction builds no history command. If no item matches,
            // the field stays null, which GetSelectedRS reads as World.
            _selectItem = items.FirstOrDefault(a => (ReferenceSystems)a.Value == _state.ReferenceSystem);
            _state.ReferenceSystemChanged += OnReferenceSystemChanged;
        }

        public override object SelectItem
        {
            get => base.SelectItem;
            set
            {
                if (_selectItem != value)
                {
                    _selectItem = value;
                    OnRefSystemSelectChange();
                    NotifyPropertyChanged(nameof(SelectItem));
                }
            }
        }

        private void UpdateSelectedItem()
        {
            if (GetSelectedRS() != _state.ReferenceSystem)
            {
                var itemsSource = ItemsSource.OfType<ComboEnumItemVM>();
                _update = false;
                // First throws when no item matches, so every value the state can hold must appear
                // in the enum list.
                SelectItem = itemsSource.First(a => (ReferenceSystems)a.Value == _state.ReferenceSystem);
                _update = true;
            }
        }

        private void OnReferenceSystemChanged(object sender, EventArgs e)
        {
            UpdateSelectedItem();
        }

        private void OnRefSystemSelectChange()
        {
            if (_update)
            {
                var refOption = GetSelectedRS();
                // Skipped when the pick already equals the state, so reselecting the current value
                // adds nothing.
                if (_state.ReferenceSystem != refOption)
                {
                    HistoryCommandBuilder.Current.ChangeReferenceSystem(refOption, _state);
                }
            }
        }

        private ReferenceSystems GetSelectedRS()
        {
            if (_selectItem is null)
                return ReferenceSystems.World;

            return (ReferenceSystems)((ComboEnumItemVM)_selectItem).Value;
        }

    }
}
