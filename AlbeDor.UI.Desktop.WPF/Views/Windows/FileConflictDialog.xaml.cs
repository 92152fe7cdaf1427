/*
 * Code-behind for the modal file conflict dialog DialogOf links to FileConflictDialogVM; it passes
 * its name to ModalWindow and loads its XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(FileConflictDialogVM))]
    public partial class FileConflictDialog : ModalWindow {
        private const string windowName = "FileConflictDialog";

        public FileConflictDialog() : base("FileConflictDialog") {
            InitializeComponent();
        }
    }
}
