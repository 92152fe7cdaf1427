/*
 * Presents three light modes (all on, all off, and only selected luminaires on) as one icon combo
 * bound to the room manager. User picks go through the SelectItem override, which pushes the mode
 * into the manager. Manager events go the other way and set base.SelectItem directly, so syncing
 * never writes back. When choosing which item to show, the only-selected flag takes priority over
 * the on/off value.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Rooms;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Enums;
using System.Collections.ObjectModel;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;

namespace AlbeDor.ViewModel.MenuVM
{
    public class LumLightStatesComboButtonVM : ComboBoxVM
    {
        private readonly IRoomManager _roomManager;
        private readonly ISelection _selection;

        private readonly ComboEnumItemVM _lumLightOnComboItem =
            new ComboEnumItemVM(Light.On, true) { Glyph = MainToolbarIcons.LightOn };
        private readonly ComboEnumItemVM _lumLightOffComboItem =
            new ComboEnumItemVM(Light.Off, true) { Glyph = MainToolbarIcons.LightOff };
        private readonly ComboItemVM _lumLightSelectComboItem =
            new ComboItemVM(Resources.Selection, true) { Glyph = MainToolbarIcons.LightSelected };

        public LumLightStatesComboButtonVM(IRoomManager roomManager, ISelection selection) : base(Resources.Light, null)
        {
            _roomManager = roomManager;
            _selection = selection;

            var items = new ObservableCollection<object>
            {
                _lumLightOnComboItem, 
                _lumLightOffComboItem, 
                _lumLightSelectComboItem
            };
            
            Style = ComboStyle.Iconable;
            ItemsSource = items;
            _roomManager.LightOnOffChanged += RoomManagerLightOnOffChanged;
            _roomManager.LightSelectedChanged += RoomManagerLightSelectedChanged;
            // Sets the starting item by the same priority rule used for later events.
            RoomManagerLightSelectedChanged();
        }

        private void RoomManagerLightSelectedChanged()
        {
            if (_roomManager.OnlySelectedLuminariesAreOn)
            {
                base.SelectItem = _lumLightSelectComboItem;
                return;
            }

            RoomManagerLightOnOffChanged();
        }

        private void RoomManagerLightOnOffChanged()
        {
            // Light values other than On and Off leave the current item unchanged.
            switch (_roomManager.LightOnOff)
            {
                case Light.On:
                    base.SelectItem = _lumLightOnComboItem;
                    break;
                case Light.Off:
                    base.SelectItem = _lumLightOffComboItem;
                    break;
            }
        }

        public override object SelectItem
        {
            get => base.SelectItem;
            set
            {
                if (_selectItem != value)
                {
                    // The manager is updated first and base.SelectItem last. Its events may move
                    // the selection in between, for example setting LightOnOff to On before the
                    // flag could select the on item. Assigning last means the user's pick is what
                    // stays selected.
                    SelectedItemChanged(value as ComboItemVM);
                    base.SelectItem = value;
                }
            }
        }

        private void SelectedItemChanged(ComboItemVM selectedItem)
        {
            // A null or unknown item changes nothing in the manager.
            if (selectedItem == _lumLightOnComboItem)
            {
                _roomManager.LightOnOff = Light.On;
                _roomManager.OnlySelectedLuminariesAreOn = false;
            }
            else if (selectedItem == _lumLightOffComboItem)
            {
                _roomManager.LightOnOff = Light.Off;
                _roomManager.OnlySelectedLuminariesAreOn = false;
            }
            else if (selectedItem == _lumLightSelectComboItem)
            {
                // Selection mode sets LightOnOff to On together with the flag, while the on and
                // off items both clear the flag.
                _roomManager.LightOnOff = Light.On;
                _roomManager.OnlySelectedLuminariesAreOn = true;
                _selection.Notify(); //Update the light when changing the item mode in the selection
            }
        }

    }
}
