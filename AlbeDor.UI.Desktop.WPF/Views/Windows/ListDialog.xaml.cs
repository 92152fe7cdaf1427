/*
 * Code-behind for the modal list dialog DialogOf links to ListDialogVM; it passes its name to
 * ModalWindow and loads the XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(ListDialogVM))]
    public partial class ListDialog : ModalWindow {
        private const string windowName = "ListDialog";

        public ListDialog() : base("ListDialog") {
            InitializeComponent();
        }
    }
}
