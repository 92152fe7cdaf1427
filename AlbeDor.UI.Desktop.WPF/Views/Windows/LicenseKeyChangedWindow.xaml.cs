/*
 * Code-behind for the modal dialog DialogOf links to LicenseKeyChangedWindowVM; its code only
 * passes the window's name to ModalWindow and loads the XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(LicenseKeyChangedWindowVM))]
    public partial class LicenseKeyChangedWindow : ModalWindow {
        private const string blockName = "LicenseKeyChangedWindow";

        public LicenseKeyChangedWindow() : base("LicenseKeyChangedWindow") {
            InitializeComponent();
        }
    }
}
