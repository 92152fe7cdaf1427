/*
 * Code-behind for a user control whose code only loads its XAML markup.
 */
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    public partial class DialogConfirmButtons : UserControl {
        public DialogConfirmButtons() {
            InitializeComponent();
        }
    }
}
