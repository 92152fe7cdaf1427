/*
 * Code-behind for the modal dialog DialogOf links to ExportToLightControlDialogViewModel; it names
 * the window to its base and loads the XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows.ExportWindow;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(ExportToLightControlDialogViewModel))]
    public partial class ExportToLightControlDialog : ModalWindow {
        public ExportToLightControlDialog() : base("ExportToLightControlDialogViewModel") {
            InitializeComponent();
        }
    }
}
