/*
 * A zoom combo box with preset percentage items. It accepts typed text only when the text parses
 * as an integer.
 */
using System.Collections.ObjectModel;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ZoomComboVM : EditableComboBoxVM
    {
        /// <summary>
        /// An empty collection is passed to the base constructor and then replaced by the six
        /// presets. The presets are built with the "%" Prefix, which is a constant override and so
        /// is available during construction.
        /// </summary>
        public ZoomComboVM() : base("Zoom", [])
        {
            ItemsSource = new ObservableCollection<EditableComboBoxItemVM>()
            {
                new EditableComboBoxItemVM("50", Prefix),
                new EditableComboBoxItemVM("75", Prefix),
                new EditableComboBoxItemVM("100", Prefix),
                new EditableComboBoxItemVM("125", Prefix),
                new EditableComboBoxItemVM("150", Prefix),
                new EditableComboBoxItemVM("200", Prefix),
            };
        }

        public override string Prefix => "%";
        public override string Text
        {
            get => _text;
            set
            {
                // Text that does not parse is dropped with no notification. For example, "150" is
                // stored, raises Text, DisplayText and the value-changed event, while "150%" or
                // "abc" leaves _text as it was.
                if (int.TryParse(value, out var res))
                {
                    _text = value;
                    NotifyPropertyChanged(nameof(Text));
                    NotifyPropertyChanged(nameof(DisplayText));
                    RaiseValueChanged();
                }
            }
        }
    }
}
