/*
 * Wraps an app command as an entry in a selectable history list, reading its display name once at
 * construction and calling an owner callback whenever selection changes through IsSelected.
 */
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using System;

namespace AlbeDor.ViewModel.Base
{
    public class HistoryActionVM : Notifier
    {

        private readonly Action<HistoryActionVM> _selectionAction;
        private readonly string _displayName;
        private IAppCommand _appCommand;
        private bool _isSelected;

        public HistoryActionVM(IAppCommand appCommand, Action<HistoryActionVM> selectionAction)
        {
            _appCommand = appCommand;
            _displayName = appCommand.DisplayName;
            _selectionAction = selectionAction;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                _selectionAction?.Invoke(this);
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Updates selection and bindings without calling the owner callback, so the owner can set
        /// other entries from inside that callback without re-entering it.
        /// </summary>
        public void SetSelected(bool value)
        {
            _isSelected = value;
            NotifyPropertyChanged(nameof(IsSelected));
        }

        public string DisplayName { get { return _displayName; } }
    }
}
