/*
 * View model for the licensing window that carries the given request string and a response string
 * set through its property. LicenseStatus reads "No license" when the licensed DMX count is 0 and
 * reports the count otherwise, so 4 gives "Licensed. Available DMX universes count = 4".
 */
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.DialogWindows
{
    /// <summary> Окно лицензирования </summary>
    public class LicensingWindowVM : BaseDialogViewModel
    {
        public LicensingWindowVM(string requestString, int licensedDmxCount)
        { 
            RequestString = requestString;
            _licensedDmxCount = licensedDmxCount;
        }

        public string LicenseStatus => _licensedDmxCount == 0 ?
            "No license" : $"Licensed. Available DMX universes count = {_licensedDmxCount}";

        public string RequestString { get; set; }

        public string ResponseString
        {
            get;
            set;
        }

        int _licensedDmxCount; // Количество лицензированных DMX-интерфейсов

    }
}
