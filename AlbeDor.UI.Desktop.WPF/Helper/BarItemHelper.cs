/*
 * Defines an attached Background brush, null by default, that any DependencyObject can carry; the
 * Get and Set pair follow the naming WPF needs so XAML can set BarItemHelper.Background on
 * elements.
 */
using System.Windows;
using System.Windows.Media;

namespace AlbeDor.UI.Desktop.WPF.Helper;


public static class BarItemHelper
{
    public static readonly DependencyProperty BackgroundProperty =
        DependencyProperty.RegisterAttached(
            "Background",
            typeof(Brush),
            typeof(BarItemHelper),
            new PropertyMetadata(null));

    public static Brush GetBackground(DependencyObject obj)
    {
        return (Brush)obj.GetValue(BackgroundProperty);
    }

    public static void SetBackground(DependencyObject obj, Brush value)
    {
        obj.SetValue(BackgroundProperty, value);
    }
}
