using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.DialogWindows
{
    /// <summary> Окно сообщения о том, что ключ был изменён </summary>
    public class LicenseKeyChangedWindowVM : BaseDialogViewModel
    {
         /// <summary>
         /// Text shown as the heading of the key-changed message.
         /// </summary>
         public string Title { get; set; }

    }
}
