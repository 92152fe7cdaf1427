/*
 * Holds editable copies of a schedule group's name and description for an edit dialog. Nothing in
 * this class writes the edited values back to the group.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.NewSchedulerControls;
using System;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class SchedulerGroupEditWindowVM : BaseDialogViewModel
    {
        private LCScheduleGroupVM _currentGroupVM;
        private string _name;
        private string _description;

        public SchedulerGroupEditWindowVM(LCScheduleGroupVM currentGroup)
        {
            // A null group is rejected here, because Name and Description are read from it
            // immediately after.
            CurrentGroupVM = currentGroup ?? throw new ArgumentNullException(nameof(currentGroup));
            Name = CurrentGroupVM.LcScheduleGroupName;
            Description = CurrentGroupVM.Description;
        }

        public LCScheduleGroupVM CurrentGroupVM
        {
            get => _currentGroupVM;
            set
            {
                _currentGroupVM = value; 
                NotifyPropertyChanged(nameof(CurrentGroupVM));
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                // The change notice is raised only when the text actually differs.
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }
        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }
    }
}
