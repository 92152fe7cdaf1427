/*
 * Combo box whose text can be typed or picked from a list. Text holds the raw value, and
 * DisplayText appends Prefix for display and strips it on input. Every Text assignment raises
 * ValueChanged. Picking an item copies its Name into Text.
 */
using AlbeDor.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AlbeDor.ViewModel.MenuVM
{
    public class EditableComboBoxVM: BaseButtonVM
    {
        /// <summary>
        /// Listeners receive the raw text, without Prefix.
        /// </summary>
        public event Action<string> ValueChanged;
        
        private ObservableCollection<EditableComboBoxItemVM> _itemsSource;
        private EditableComboBoxItemVM _selectItem;
        protected string _text;
        public EditableComboBoxVM(string caption, List<EditableComboBoxItemVM> itemSource) : base(caption)
        {
            _itemsSource = new ObservableCollection<EditableComboBoxItemVM>(itemSource ?? new List<EditableComboBoxItemVM>(0));
            _selectItem = _itemsSource.FirstOrDefault();
        }

        public ObservableCollection<EditableComboBoxItemVM> ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                NotifyPropertyChanged(nameof(ItemsSource));
            }
        }

        /// <summary>
        /// This setter raises no SelectItem notification itself; only the Text it sets notifies.
        /// </summary>
        public EditableComboBoxItemVM SelectItem
        {
            get => _selectItem;
            set
            {
                // Setting null keeps the current text, so typed text is not overwritten.
                _selectItem = value;
                if (_selectItem != null)
                    Text = _selectItem.Name;
            }
        }
        
        public virtual string Text
        {
            get => _text;
            set
            {
                // There is no equality check, so assigning the same text again still raises both
                // notifications and ValueChanged.
                _text = value;
                NotifyPropertyChanged(nameof(Text));
                NotifyPropertyChanged(nameof(DisplayText));
                RaiseValueChanged();
            }
        }

        protected void RaiseValueChanged()
        {
            ValueChanged?.Invoke(_text);
        }


        public string DisplayText {
            // Prefix is appended after the text. For example, text "10" with prefix " mm" shows as
            // "10 mm".
            get { return _text + Prefix; }
            // Every occurrence of Prefix is removed from the input, so "10 mm" becomes "10". An
            // empty Prefix passes the value through unchanged.
            set { Text = string.IsNullOrEmpty(Prefix) ? value : value.Replace(Prefix, ""); }
        }

        /// <summary>
        /// The base class has an empty prefix; subclasses override it.
        /// </summary>
        public virtual string Prefix
        {
            get { return ""; }
        }
    }
}
