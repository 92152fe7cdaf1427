/*
 * Wraps an LCObject for a selection list, with flags saying whether it can be selected and whether
 * it is selected.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class SelectLCObjectVM : BaseViewModel<LCObject>
    {
        private bool _isSelectable;
        private bool _isSelected;
   
        public SelectLCObjectVM(LCObject model, bool isSelectable, bool isSelected) : base(model)
        {
            // The base constructor has already received the model before this check runs.
            if(model == null) throw new ArgumentNullException(nameof(model));
            _isSelectable = isSelectable;
            // An initial selection is kept only for selectable objects; otherwise IsSelected
            // starts false. The IsSelected setter itself does not check IsSelectable.
            if (_isSelectable)
            {
                _isSelected = isSelected;
            }
        }

        public bool IsSelectable
        {
            get => _isSelectable;
            set
            {
                if (_isSelectable != value)
                {
                    _isSelectable = value;
                    NotifyPropertyChanged(nameof(IsSelectable));
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public string Name => Model.Name;
    }
}
