/*
 * Code-behind for the modal hotkeys window that DialogOf links to HotKeysViewModel; its code only
 * passes its name to ModalWindow and loads the XAML.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;
using DevExpress.Xpf.Grid;
using System.Windows;
using Point = System.Windows.Point;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(HotKeysViewModel))]
    public partial class HotkeysWindow : ModalWindow {
        private const string windowName = "HotkeysWindow";

        public HotkeysWindow() : base("HotkeysWindow") {
            InitializeComponent();
        }
    }
}
