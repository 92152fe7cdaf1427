/*
 * Shows a modal dialog for AddAddressDeviceVM, tied through DialogOf and named "AddDeviceWindow"
 * for the ModalWindow base.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(ViewModelType = typeof(AddAddressDeviceVM))]
    public partial class AddDeviceWindow : ModalWindow
    {
        public AddDeviceWindow() : base("AddDeviceWindow")
        {
            InitializeComponent();
        }
    }
}
