/*
 * Code-behind of the device color dialog marked with DialogOf for SetColorToDeviceDialogVM,
 * passing blockName to the base.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(typeof(SetColorToDeviceDialogVM))]
    public partial class SetColorToDeviceWindow
    {
        const string blockName = "SetColorToDeviceWindow";
        public SetColorToDeviceWindow():base(blockName)
        {
            InitializeComponent();
        }
    }
}
