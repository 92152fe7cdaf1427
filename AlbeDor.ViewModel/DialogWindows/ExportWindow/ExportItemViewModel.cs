/*
 * Holds one row of an export dialog as bindable state: a name, an export flag, progress with a
 * message, an enabled flag and a count. Each setter stores the new value and raises a change
 * notification only when the value differs, so assigning the same value again causes no view
 * refresh. The backing fields are protected so derived rows can override a property and still
 * share its storage.
 */
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.DialogWindows.ExportWindow
{
    public class ExportItemViewModel : Notifier
    {
        /// <summary>
        /// Protected so a derived row such as the scenario export item can write these directly
        /// inside its own overriding accessors.
        /// </summary>
        protected string _name;
        protected bool _isExport;
        protected int _progress;
        protected string _progressMessage;
        protected bool _isEnabled;
        protected int _count;
        public string Name 
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }
        /// <summary>
        /// Virtual so a derived row can add side effects when the export flag changes.
        /// </summary>
        public virtual bool IsExport
        {
            get => _isExport;
            set
            {
                if (_isExport != value)
                {
                    _isExport = value;
                    NotifyPropertyChanged(nameof(IsExport));
                }
            }
        }
        public int Progress
        {
            get => _progress;
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    NotifyPropertyChanged(nameof(Progress));
                }
            }
        }
        public string ProgressMessage
        {
            get => _progressMessage;
            set
            {
                if (_progressMessage != value)
                {
                    _progressMessage = value;
                    NotifyPropertyChanged(nameof(ProgressMessage));
                }
            }
        }
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged(nameof(IsEnabled));
                }
            }
        }
        public int Count
        {
            get => _count;
            set
            {
                if (_count != value)
                {
                    _count = value;
                    NotifyPropertyChanged(nameof(Count));
                }
            }
        }
    }
}
