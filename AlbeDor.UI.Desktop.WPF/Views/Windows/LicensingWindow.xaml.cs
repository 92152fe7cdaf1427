using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    /// <summary>
    /// Licensing dialog: shows the licence status and the request string, and takes the response
    /// string the user enters.
    /// </summary>
    [DialogOf(ViewModelType = typeof(LicensingWindowVM))]
    public partial class LicensingWindow : ModalWindow
    {
        public LicensingWindow() : base("LicensingWindow")
        {
            InitializeComponent();
        }
    }
}
