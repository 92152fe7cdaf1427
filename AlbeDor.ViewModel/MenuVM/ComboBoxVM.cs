/*
 * Base view model for toolbar combo boxes. It holds an observable item list, the current item, a
 * prompt text for when nothing is selected, and a display style. Subclasses override SelectItem
 * and write _selectItem directly.
 */
using AlbeDor.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ComboBoxVM : BaseButtonVM
    {
        public enum ComboStyle
        {
            Textable,
            Iconable,
            Mixed,
        }

        public event EventHandler SelectChange;

        private ObservableCollection<object> _itemsSource;

        /// <summary>
        /// Protected so overriding setters can store a value without raising SelectChange.
        /// </summary>
        protected object _selectItem;

        private string _nullTextValue;

        public ComboBoxVM(string caption, List<object> itemSource) : base(caption)
        {
            // A null list gives an empty collection. The items are copied, so later changes to the
            // passed list are not seen.
            _itemsSource = new ObservableCollection<object>(itemSource ?? new List<object>(0));
            // The first item is preselected, or null when the list is empty.
            _selectItem = _itemsSource.FirstOrDefault();
        }

        public string NullTextValue
        {
            get => _nullTextValue;
            set
            {
                _nullTextValue = value;
                NotifyPropertyChanged(nameof(NullTextValue));
            }
        }
        
        public ComboStyle Style { get; set; }

        public ObservableCollection<object> ItemsSource
        {
            get => _itemsSource;
            set
            {
                // Replacing the whole collection notifies, so bindings pick up the new instance.
                _itemsSource = value;
                NotifyPropertyChanged(nameof(ItemsSource));
            }
        }

        public virtual object SelectItem
        {
            get => _selectItem;
            set
            {
                // This is a reference comparison for objects.
                if (_selectItem != value)
                {
                    _selectItem = value;
                    NotifyPropertyChanged(nameof(SelectItem));
                    // SelectChange is raised after the property notification.
                    SelectChange?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
