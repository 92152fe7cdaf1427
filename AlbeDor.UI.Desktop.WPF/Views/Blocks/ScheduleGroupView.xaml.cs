/*
 * Shows the schedule groups as a dockable block. On load it scrolls the selected group into view.
 * When the selection changes, it marks as current only the view-model entries whose Id matches the
 * selected group and clears the flag on all others. The data context is assigned on the UI
 * dispatcher.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Controls.NewSchedulerControls;

namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// ScheduleGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleGroupView : UserControl, IBlock
    {
        public ScheduleGroupView()
        {
            InitializeComponent();
            // The scroll waits for Loaded because the list has no layout to scroll within until
            // then.
            this.Loaded += ScheduleGroupView_Loaded;
        }

        private void ScheduleGroupView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.groupList.SelectedItem != null)
            {
                this.groupList.ScrollIntoView(this.groupList.SelectedItem);
            }
        }

        public BlocksEnum BlockName => BlocksEnum.ScheduleGroup;

        public bool ShowCloseButton => true;

        public bool ShowPinButton => false;

        public bool AllowDrag => true;

        public void SetDataContext(object dataContext, IBlock owner = null)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                this.DataContext = dataContext;
            });
        }

        private void groupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = sender as ListBox;
            if (list is null)
            {
                return;
            }

            // Selection changes are ignored until the data context is a ScheduleGroupViewModel.
            if (this.DataContext is not ScheduleGroupViewModel viewModel)
            {
                return;
            }

            // Clearing the selection gives null here and returns early, so the previously current
            // group keeps its flag.
            var item = list.SelectedItem as LCScheduleGroupVM;
            if (item is null)
            {
                return;
            }

            foreach (var scheduleGroupVm in viewModel.ListVms)
            {
                // Entries are matched by Id rather than by reference, so two entries sharing an Id
                // would both become current.
                scheduleGroupVm.IsCurrent = scheduleGroupVm.Id == item.Id;
            }
        }
      
    }
}
