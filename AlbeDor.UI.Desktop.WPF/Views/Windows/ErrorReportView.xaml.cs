/*
 * Code-behind for the modal dialog DialogOf links to ErrorReportDialogVM; it names the window to
 * its base and loads its XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(ErrorReportDialogVM))]
    public partial class ErrorReportView : ModalWindow {
        private const string blockName = "ErrorReportView";

        public ErrorReportView() : base("ErrorReportView") {
            InitializeComponent();
        }
    }
}
