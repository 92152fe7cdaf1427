using DevExpress.Mvvm;
using AlbeDor.Global;
using AlbeDor.Model;
using AlbeDor.UI.Strings;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Helper = AlbeDor.Global.Helper;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class SplashScreenWindowViewModel : DXSplashScreenViewModel
    {
        private int _licensedDmxCount;
        private Uri _backgroundImage;
        public int LicensedDmxCount
        {
            get => _licensedDmxCount;
            set
            {
                _licensedDmxCount = value;
                RaisePropertiesChanged(nameof(LicensedDmxCount), nameof(LicensedDmx));
            }
        }

        /// <summary>
        /// A count of zero yields an empty string, so no licence text is shown.
        /// </summary>
        public string LicensedDmx => LicensedDmxCount == 0 ? "" : $"{Resources.LicensedDmxCount} {LicensedDmxCount}";
        public string ProductName
        {
            get
            {
                string productName = string.Empty;
                string str = Helper.ApplicationName;
                var point = str.IndexOf('.');
                // Takes everything after the first dot and upper-cases it, e.g. "Abc.Studio" gives
                // "STUDIO". No dot, or a dot as the last character, gives an empty string.
                if (point != -1 && point + 1 < str.Length) productName = str[(point + 1)..].ToUpper();
                return productName;
            }
        }
        public static string AppVersion => Resources.VersionLabel + " " + LCApplication.Instance.ApplicationInfo.VersionForDisplay;
        public static string SupportMail => "support@examplecorp.example";
        public static string Site => "examplecorp.example";

        public Uri BackgroundImage
        {
            get => _backgroundImage;
            set
            {
                _backgroundImage = value;
                RaisePropertyChanged(nameof(BackgroundImageSource));
            }
        }
        /// <summary>
        /// Builds a new BitmapImage on each read. The BackgroundImage setter announces only this
        /// property, not BackgroundImage.
        /// </summary>
        public ImageSource BackgroundImageSource { get => new BitmapImage(_backgroundImage); }

        public SplashScreenWindowViewModel()
        {
            Copyright = "© Copyright 2014-2026 ExampleCorp";
        }
    }
}
