using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace AlbeDor.UI.Desktop.WPF.Main
{
    public static class Extensions
    {
        /// <summary>
        /// The screen that holds the largest part of the window; the primary screen while the
        /// window has no handle yet. Bounds are in device pixels.
        /// </summary>
        public static Screen CurrentScreen(this Window window)
        {
            return Screen.FromHandle(new WindowInteropHelper(window).Handle);
        }
    }
}
