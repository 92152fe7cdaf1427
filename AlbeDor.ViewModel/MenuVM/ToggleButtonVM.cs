/*
 * A check button that runs its command whenever IsChecked is assigned.
 */
using System.Windows.Input;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ToggleButtonVM : CheckButtonVM
    {
        public ToggleButtonVM(string caption, ICommand command) : base(caption, ToolbarIcons.None)
        {
            Command = command;
        }

        public override bool IsChecked
        {
            get => base.IsChecked;
            set
            {
                base.IsChecked = value;
                // The command gets the value read back from base.IsChecked, not the raw value
                // passed in. It runs on every assignment, even when the value is unchanged.
                Command?.Execute(IsChecked);
            }
        }
    }
}
