/*
 * Code-behind for a DevExpress list of schedules, where a double-click on a data row makes that
 * schedule the playing one unless the view model reports the schedule as locked.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using AlbeDor.ViewModel.Controls.NewSchedulerControls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.NewScheduleControls
{
    public partial class LCScheduleListControl : UserControl
    {

        public LCScheduleListControl()
        {
            InitializeComponent();
        }

        
        private void TableView_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            // The view model is taken from the clicked element's DataContext; if it is not the
            // list view model, the click is ignored.
            var source = (FrameworkElement)e.Source;
            var vm = source.DataContext as LCSchedulerListControlVM;
            if (vm is null)
                return;

            // Schedule must be stopped to change playing schedule.
            if (vm.IsScheduleLock)
                return;

            // Clicks outside any row or on a group header change nothing.
            var rowHandle = e.HitInfo.RowHandle;

            if (rowHandle == GridControl.InvalidRowHandle)
                return;

            if (SchedulesList.IsGroupRowHandle(rowHandle))
                return;

            // Uses the grid's selected item. Index is zero-based, so the log shows it plus one.
            var item = SchedulesList.SelectedItem as LCScheduleVM;

            if (item != null)
            {
                vm.ChangePlayingItem(item.Index);
                NLog.LogManager.GetCurrentClassLogger().Debug($"Manual switch to {item.Index + 1}");
            }
        }
    }
}
