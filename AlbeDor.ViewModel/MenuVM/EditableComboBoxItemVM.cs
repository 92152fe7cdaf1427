/*
 * Entry for an editable combo. Name notifies on every assignment, even an unchanged one, and
 * Prefix is fixed at construction.
 */
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.MenuVM
{
    public class EditableComboBoxItemVM : Notifier
    {
        string _name;
        public string Name { get => _name; set { _name = value; NotifyPropertyChanged(nameof(Name)); } }

        public string Prefix { get; }
        public EditableComboBoxItemVM(string name, string prefix)
        {
            _name = name;
            Prefix = prefix;
        }
    }
}
