/*
 * Code-behind for the modal export window tied to ExportToSfxViewModel, which hides itself instead
 * of closing so that the same instance stays reusable.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(ExportToSfxViewModel))]
    public partial class ExportToSfxWindow : ModalWindow {
        public ExportToSfxWindow() : base("ExportToSfxWindow") {
            InitializeComponent();
        }

        /// <summary>
        /// Closing is always cancelled; an archive still being zipped is cancelled first, then the
        /// window is only hidden.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            e.Cancel = true;
            if (DataContext is ExportToSfxViewModel vm) {
                if (vm.IsZipping)
                    vm.CancelZipContent();
            }
            Visibility = Visibility.Hidden;
        }
    }
}
