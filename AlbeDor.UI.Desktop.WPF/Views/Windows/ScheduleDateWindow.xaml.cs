/*
 * Code-behind of the schedule date dialog marked with DialogOf for SchedulerDateDialogVM, passing
 * blockName to the base window.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;
namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(typeof(SchedulerDateDialogVM))]
    public partial class ScheduleDateWindow
    {
        const string blockName = "ScheduleDateWindow";
        public ScheduleDateWindow():base(blockName) 
        { 
            InitializeComponent();
        }
    }
}
