using System;
using System.Globalization;
using System.Windows.Data;
using AlbeDor.CommonEntities.Color;

namespace AlbeDor.UI.Desktop.WPF.Converters
{
    /// <summary>
    /// Between a colour parameter's RGB value and the opaque WPF colour a colour editor shows.
    /// </summary>
    public class RGBToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is RGB rgb)
                return System.Windows.Media.Color.FromRgb(rgb.R, rgb.G, rgb.B);
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is System.Windows.Media.Color color)
                return new RGB(color.R, color.G, color.B);
            return Binding.DoNothing;
        }
    }
}
