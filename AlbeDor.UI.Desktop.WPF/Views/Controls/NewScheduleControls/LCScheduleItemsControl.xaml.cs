/*
 * Code-behind for a DevExpress schedule grid: it sorts the start-time column by the time its text
 * represents and sends row double-clicks to the view model's edit command.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Globalization;
using System.Windows.Controls;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Controls.NewSchedulerControls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.NewScheduleControls
{
    public partial class LCScheduleItemsControl : UserControl
    {
        /// <summary>
        /// Day first with a 24-hour clock; sorting by the raw text would order by day before year.
        /// </summary>
        private const string DateFormat = "dd.MM.yyyy HH:mm:ss";
        
        public LCScheduleItemsControl()
        {
            InitializeComponent();
        }
        
        private void OnCustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            if (e.Column.FieldName == nameof(ScheduleItemVM.RealStartTimeAsString))
            {
                // Both values are parsed with DateFormat under the invariant culture. A value that
                // does not match leaves DateTime.MinValue, so such rows sort before every parsed
                // time. Other columns are left unhandled and keep the grid's default sorting.
                DateTime.TryParseExact((string)e.Value1, DateFormat, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var scheduleRuntime);

                DateTime.TryParseExact((string)e.Value2, DateFormat, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var scheduleRuntime2);

                e.Result = scheduleRuntime.CompareTo(scheduleRuntime2);
                e.Handled = true;
            }
        }

        /// <summary>
        /// A double-click on a task opens the date dialog for it.
        /// </summary>
        private void ScheduleTableView_EditMode_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            (DataContext as LCScheduleItemsControlVM)?.EditCommand.Execute(ScheduleGrid_EditionMode.SelectedItem);
        }
    }
}
