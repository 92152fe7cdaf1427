/*
 * Offers a two-item icon combo, hide or selected, for how light zones are shown, and writes the
 * picked value into the room state. The state is read only once, in the constructor, to choose the
 * starting item.
 */
using AlbeDor.Model.Enums;
using AlbeDor.Model.Rooms;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AlbeDor.ViewModel.MenuVM
{
    public class LightZoneComboVM : ComboBoxVM
    {
        private readonly RoomState _state;
        public LightZoneComboVM(RoomState state) : base(Resources.LightZoneVisibility, new List<object>())
        {
            Style = ComboStyle.Iconable;
            _state = state;
            var items = new List<ComboEnumItemVM>
            {
                new ComboEnumItemVM(LightZoneVisibility.Hide, true)
                {
                    Glyph = MainToolbarIcons.LightZoneHide
                },
                new ComboEnumItemVM(LightZoneVisibility.Selected, true)
                {
                    Glyph = MainToolbarIcons.LightZoneSelected,
                },
            };

            ItemsSource = new ObservableCollection<object>(items);
            // Assigned to the field rather than the property, so construction neither writes back
            // to the state nor raises a change. If the state holds neither value, the selection
            // stays null.
            _selectItem = items.FirstOrDefault(a => (LightZoneVisibility)a.Value == state.LightZoneVisibility);
        }

        public override object SelectItem
        {
            get => base.SelectItem;
            set
            {
                if (_selectItem != value)
                {
                    _selectItem = value;

                    // Only enum items carry a value; any other object is stored but not written to
                    // the state.
                    if (_selectItem is ComboEnumItemVM selectItemEnum)
                        _state.LightZoneVisibility = (LightZoneVisibility)selectItemEnum.Value;

                    NotifyPropertyChanged(nameof(SelectItem));
                }
            }
        }

    }
}
