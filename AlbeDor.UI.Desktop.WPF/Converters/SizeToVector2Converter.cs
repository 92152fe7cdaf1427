using System;
using System.Globalization;
using System.Numerics;
using System.Windows;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters
{
    /// <summary>
    /// Between a view's Size and the Vector2 (X = width, Y = height) the view model keeps.
    /// </summary>
    public class SizeToVector2Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Vector2 vector)
                return new Size(vector.X, vector.Y);
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Size size)
                return new Vector2((float)size.Width, (float)size.Height);
            return Binding.DoNothing;
        }
    }
}
