using System;
using System.Diagnostics;
using AlbeDor.ViewModel.DialogWindows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    /// <summary>
    /// Opens the user's mail client with a report addressed to support.
    /// </summary>
    public static class MailHelper
    {
        /// <summary>
        /// The body is used as given, so callers encode its line breaks themselves; the subject is
        /// escaped here.
        /// </summary>
        public static void SendReport(string body, string subject)
        {
            var uri = $"mailto:{SplashScreenWindowViewModel.SupportMail}?subject={Uri.EscapeDataString(subject)}&body={body}";
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }
}
