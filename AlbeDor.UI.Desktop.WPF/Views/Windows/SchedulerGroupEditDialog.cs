/*
 * Code-behind marked with DialogOf for SchedulerGroupEditWindowVM; its constructor hands
 * windowName to the base window.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows;

[DialogOf(typeof(SchedulerGroupEditWindowVM))]
public partial class SchedulerGroupEditDialog
{
    const string windowName = "SchedulerGroupEditDialog";
    public SchedulerGroupEditDialog():base(windowName)
    {
        InitializeComponent();
    }
}
