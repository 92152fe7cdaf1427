// Plain stand-in for DevExpress.Xpf.Core windows (not served by any registry): thin WPF types that
// let the project's code compile and run; no vendor code.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    /// <summary>A plain WPF window; the themed chrome is not drawn.</summary>
    public class ThemedWindow : Window
    {
        public static readonly DependencyProperty RoundWindowCornersProperty =
            DependencyProperty.Register(nameof(RoundWindowCorners), typeof(bool), typeof(ThemedWindow), new PropertyMetadata(true));

        public bool RoundWindowCorners
        {
            get => (bool)GetValue(RoundWindowCornersProperty);
            set => SetValue(RoundWindowCornersProperty, value);
        }

        /// <summary>Kept for the callers; the acrylic backdrop is not drawn.</summary>
        public bool EnableAcrylic { get; set; }
    }

    /// <summary>A plain WPF window.</summary>
    public class DXWindow : Window
    {
    }

    /// <summary>Shows the standard WPF message box.</summary>
    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => MessageBox.Show(messageBoxText);

        public static MessageBoxResult Show(string messageBoxText, string caption) => MessageBox.Show(messageBoxText, caption);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) =>
            MessageBox.Show(messageBoxText, caption, button);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            MessageBox.Show(messageBoxText, caption, button, icon);
    }
}
