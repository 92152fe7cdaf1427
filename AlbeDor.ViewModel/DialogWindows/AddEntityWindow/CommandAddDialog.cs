/*
 * Holds the bindable caption, description, command and CommandAddDialogType for one command entry.
 * Each setter assigns and raises a change notification only when the new value differs: strings
 * are compared by value, and the command is compared by reference.
 */
using AlbeDor.ViewModel.Base;
using System.Windows.Input;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow
{
    public class CommandAddDialog : Notifier
    {
        /// <summary>
        /// Both strings start empty rather than null, so bound text shows blank before anything is
        /// assigned.
        /// </summary>
        string caption = string.Empty;
        string description = string.Empty;
        ICommand command;
        CommandAddDialogType commandType;

        public string Caption
        {
            get { return caption; }
            set
            {
                if(caption != value)
                {
                    caption = value;
                    NotifyPropertyChanged(nameof(Caption));
                }
            }
        }
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }

        public ICommand Command
        {
            get => command;
            set
            {
                // Compared as an interface reference, so assigning a separate but equivalent
                // command instance still raises a notification.
                if (command != value)
                {
                    command = value;
                    NotifyPropertyChanged(nameof(Command));
                }
            }
        }

        public CommandAddDialogType CommandType
        {
            get => commandType;
            set
            {
                if (commandType != value)
                {
                    commandType = value;
                    NotifyPropertyChanged(nameof(CommandType));
                }
            }
        }
    }
}
