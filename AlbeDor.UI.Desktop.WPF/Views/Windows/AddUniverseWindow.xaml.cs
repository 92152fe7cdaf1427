/*
 * Shows a modal dialog for AddUniverseVM, tied through DialogOf and passing "AddUniverseWindow" to
 * the ModalWindow base, with no further code-behind.
 */
using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Core;

using AlbeDor.UI.Desktop.WPF.Controls;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(ViewModelType = typeof(AddUniverseVM))]
    public partial class AddUniverseWindow : ModalWindow
    {
        public AddUniverseWindow() : base("AddUniverseWindow")
        {
            InitializeComponent();
        }
    }
}
