using System;
using System.Globalization;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters
{
    /// <summary>
    /// Shows an int parameter in a control that works with double (Slider) and writes the value
    /// back rounded to an int.
    /// </summary>
    public class IntToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
