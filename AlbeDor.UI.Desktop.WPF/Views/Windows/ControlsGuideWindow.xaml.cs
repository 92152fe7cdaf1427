/*
 * Code-behind for the modal controls guide linked to ControlsGuideWindowViewModel, which picks a
 * guide image for the current culture and opens hyperlink targets in the system's default handler.
 */
using System.Windows.Media.Imaging;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.ViewModel.DialogWindows;
using System.IO;
using System.Windows.Resources;
using AlbeDor.UI.ResourcesEmbedded;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows {
    [DialogOf(ViewModelType = typeof(ControlsGuideWindowViewModel))]
    public partial class ControlsGuideWindow : ModalWindow {
        public ControlsGuideWindow() : base("ControlsGuideWindow") {
            InitializeComponent();
            // Only a culture whose two-letter language is "ru" gets the Russian image; ru-RU
            // yields "ru", while de-DE keeps the English default.
            string name = "ControlsGuide_en.png";
            if(System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.
                Equals("ru", System.StringComparison.InvariantCultureIgnoreCase))
                name = "ControlsGuide_ru.png";
            // The stream is disposed as soon as the image source is built from it.
            using (var stream = ResourceHelper.GetResource(name)) {
                ImageControl.Source = BitmapFrame.Create(stream);
            }
        }

        private void SupportRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            // UseShellExecute lets the operating system open the URI with its registered handler
            // rather than treating it as a program path, and Handled stops further navigation
            // processing.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        private void SiteRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
        }
    }
}
