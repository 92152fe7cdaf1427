/*
 * View model for a toolbar toggle. IsChecked holds the state, notifies on change and, when both
 * icons are set, swaps the glyph between IconChecked and IconUnchecked. The constructors take a
 * ToolbarIcons value or any enum icon, plus an optional action with a predicate or a ready
 * command.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using System;
using System.Windows.Input;

namespace AlbeDor.ViewModel.MenuVM
{
    public class CheckButtonVM : BaseButtonVM
    {
        private bool _isChecked;
        public int GroupIndex { get; set; } = -1;
        public Enum Value { get; set; }
        public Enum IconChecked { get; set; }
        public Enum IconUnchecked { get; set; }

        public CheckButtonVM(string caption, ToolbarIcons sg) : base(caption, sg)
        { }

        public CheckButtonVM(string caption, ToolbarIcons sg, Action<object> action, Predicate<object> pre = null) : base(caption, sg)
        {
            // When no predicate is given, one that always returns true is used, so the command is
            // always executable.
            Command = new RelayCommand(action, pre ?? (_ => true));
        }

        public CheckButtonVM(string caption, Enum icon) : base(caption, icon)
        { }

        public CheckButtonVM(string caption, Enum icon, Action<object> action, Predicate<object> pre = null) : this(caption, icon)
        {
            Command = new RelayCommand(action, pre ?? (_ => true));
        }

        public CheckButtonVM(string caption, Enum icon, ICommand command) : this(caption, icon)
        {
            Command = command;
        }

        public virtual bool IsChecked
        {
            get => _isChecked;
            set
            {
                // Only a real change notifies and swaps the glyph, so assigning the same value
                // again does nothing.
                if (_isChecked != value)
                {
                    _isChecked = value;

                    NotifyPropertyChanged(nameof(IsChecked));
                    // If either icon is null, the glyph is left as it was.
                    if (IconChecked != null && IconUnchecked != null)
                        Glyph = _isChecked ? IconChecked : IconUnchecked;
                }
            }
        }
    }
}
