/*
 * Code-behind for the modal model import dialog DialogOf links to ImportModelDialogVM; its code
 * only passes its name to ModalWindow and loads the XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;
using Microsoft.Win32;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(ImportModelDialogVM))]
    public partial class ImportModelDialog : ModalWindow {
        private const string blockName = "ImportModelDialog";

        public ImportModelDialog() : base("ImportModelDialog") {
            InitializeComponent();
        }
    }
}
