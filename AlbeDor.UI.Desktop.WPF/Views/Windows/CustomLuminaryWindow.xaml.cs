/*
 * Code-behind for the modal dialog DialogOf links to CustomLuminaryDialogVM; it passes its name to
 * ModalWindow and loads its XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(CustomLuminaryDialogVM))]
    public partial class CustomLuminaryWindow : ModalWindow {
        private const string blockName = "CustomLuminaryWindow";

        public CustomLuminaryWindow() : base("CustomLuminaryWindow") {
            InitializeComponent();
        }
    }
}
