/*
 * Code-behind of the color dialog marked with DialogOf for SetColorDialogVM, passing blockName to
 * the base.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(typeof(SetColorDialogVM))]
    public partial class SetColorWindow
    {
        const string blockName = "SetColorWindow";
        public SetColorWindow():base(blockName)
        {
            InitializeComponent();
        }
    }
}
