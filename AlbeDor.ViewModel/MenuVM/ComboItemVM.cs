/*
 * Combo item with a fixed name, an optional glyph, an enabled flag that notifies only on real
 * change, and an optional action that Execute runs.
 */
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ComboItemVM : Notifier
    {
        private bool _isEnabled;
        private readonly Action _action;

        public ComboItemVM(string name, bool isEnable = true)
        {
            Name = name;
            _isEnabled = isEnable;
        }

        /// <summary>
        /// Items built with an action always start enabled.
        /// </summary>
        public ComboItemVM(string name, Action action) : this(name, true)
        {
            _action = action;
        }

        public string Name { get; }

        public Enum Glyph { get; set; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public void Execute()
        {
            // Items built without an action do nothing on Execute.
            _action?.Invoke();
        }
    }
}
