/*
 * Dialog view model holding a name to edit, which notifies only on real changes, and a caption set
 * by the caller.
 */
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class RenameDialogVM : BaseDialogViewModel
    {
        private string _name;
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
        public string Caption { get; set; }
    }
}
