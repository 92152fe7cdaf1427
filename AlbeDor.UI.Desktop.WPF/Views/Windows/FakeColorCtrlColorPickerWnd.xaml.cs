/*
 * Code-behind for the modal color picker dialog that DialogOf links to
 * FakeColorCtrlColorPickerWndVM; it passes its name to ModalWindow and loads its XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(FakeColorCtrlColorPickerWndVM))]
    public partial class FakeColorCtrlColorPickerWnd : ModalWindow {
        private const string windowName = "FakeColorCtrlColorPickerWnd";

        public FakeColorCtrlColorPickerWnd() : base("FakeColorCtrlColorPickerWnd") {
            InitializeComponent();
        }
    }
}
