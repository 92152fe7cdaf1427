/*
 * Scheduler list dialog tied to SchedulerListDialogVM, where double-clicking a grid row confirms
 * the view model's selection.
 */
using DevExpress.Xpf.Grid;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    [DialogOf(typeof(SchedulerListDialogVM))]
    public partial class SchedulerListDialog
    {
        const string windowName = "SchedulerListDialog";
        public SchedulerListDialog():base(windowName)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model comes from the event source's DataContext, and OkCommand receives
        /// vm.SelectedItem, not a row read from the event args.
        /// </summary>
        private void TableView_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            var vm = ((FrameworkElement)e.Source).DataContext as SchedulerListDialogVM;
            var item = vm.SelectedItem;
            vm.OkCommand.Execute(item);
        }
    }
}
