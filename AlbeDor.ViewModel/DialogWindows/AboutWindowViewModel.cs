/*
 * Presents the About dialog's values by reading them from a SplashScreenWindowViewModel. Instance
 * values come from a private splash view model; the version, support mail and site come from that
 * class's static members.
 */
using System;
using AlbeDor.ViewModel.Base;
using System.Windows.Media;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class AboutWindowViewModel : BaseDialogViewModel
    {
        /// <summary>
        /// Each About view model creates its own splash instance. The setters of LicensedDmxCount
        /// and BackgroundImage write into this instance, so the getters here read back what was
        /// set.
        /// </summary>
        private readonly SplashScreenWindowViewModel _screenWindowViewModel = new();
        public int LicensedDmxCount
        {
            get => _screenWindowViewModel.LicensedDmxCount;
            set => _screenWindowViewModel.LicensedDmxCount = value;
        }
        public string AppVersion => SplashScreenWindowViewModel.AppVersion;
        public string SupportMail => SplashScreenWindowViewModel.SupportMail;
        public string Copyright => _screenWindowViewModel.Copyright;
        public string Site => SplashScreenWindowViewModel.Site;
        public string ProductName => _screenWindowViewModel.ProductName;
	    public string LicensedDmx => _screenWindowViewModel.LicensedDmx;
	    public Uri BackgroundImage
	    {
		    get => _screenWindowViewModel.BackgroundImage;
		    set => _screenWindowViewModel.BackgroundImage = value;
	    }
	    public ImageSource BackgroundImageSource => _screenWindowViewModel.BackgroundImageSource;
    }
}
