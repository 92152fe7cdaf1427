/*
 * View model for a color picker dialog tied to one FakeColorItem. It seeds the selected color from
 * the item's background color and raises change notifications for both properties; nothing here
 * writes the picked color back to the item.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.ViewModel.Base;
using System.Windows.Media;

namespace AlbeDor.ViewModel.DialogWindows;

public class FakeColorCtrlColorPickerWndVM : BaseDialogViewModel {
    private FakeColorItem _currentItem;
    private Color _selectedColor;

    public FakeColorCtrlColorPickerWndVM(FakeColorItem currentItem) {
        _currentItem = currentItem;
        SelectedColor = CurrentItem.BackgroundColor;
    }

    public Color SelectedColor {
        get => _selectedColor;
        set {
            _selectedColor = value;
            NotifyPropertyChanged(nameof(SelectedColor));
        }
    }

    public FakeColorItem CurrentItem {
        get => _currentItem;
        set {
            _currentItem = value;
            NotifyPropertyChanged(nameof(CurrentItem));
        }
    }
}
