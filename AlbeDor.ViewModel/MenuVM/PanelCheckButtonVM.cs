/*
 * Shows whether a block layout panel is open as a button's checked state, and runs a
 * caller-supplied action as its command.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Enums;
using System;

namespace AlbeDor.ViewModel.MenuVM
{
    public class PanelCheckButtonVM : BaseButtonVM
    {

        private readonly BlockLayoutVM _blockLayoutVm;

        public PanelCheckButtonVM(string caption, ToolbarIcons sg, Action<object> action, BlockLayoutVM blockLayoutVm) :
            base(caption, sg)
        {

            Command = new RelayCommand(action);
            _blockLayoutVm = blockLayoutVm;
            _blockLayoutVm.IsClosedChanged += BlockLayoutVmIsClosedChanged;
        }

        /// <summary>
        /// Computed from the layout with no stored copy, so the layout's closed-changed event must
        /// raise the IsChecked notification for bindings to refresh.
        /// </summary>
        public bool IsChecked => !_blockLayoutVm.Closed;

        ~PanelCheckButtonVM()
        {
            _blockLayoutVm.IsClosedChanged -= BlockLayoutVmIsClosedChanged;
        }

        private void BlockLayoutVmIsClosedChanged(BlockLayoutVM obj)
        {
            NotifyPropertyChanged("IsChecked");
        }
    }
}
