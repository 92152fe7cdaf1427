/*
 * Code-behind for the modal dialog DialogOf links to ControlSettingsDialogVM; it only names the
 * window to its base and loads the XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(ControlSettingsDialogVM))]
    public partial class ControlSettingsDialog : ModalWindow {
        public ControlSettingsDialog() : base("ControlSettingsDialog") {
            InitializeComponent();
        }
    }
}
