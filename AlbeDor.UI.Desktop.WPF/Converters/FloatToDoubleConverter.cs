using System;
using System.Globalization;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters
{
    /// <summary>
    /// Shows a float parameter in a control that works with double (Slider) and writes the value
    /// back as float. A float target (CustomNumericControl.EditValue) gets a float.
    /// </summary>
    public class FloatToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(float) || targetType == typeof(float?))
                return System.Convert.ToSingle(value, CultureInfo.InvariantCulture);
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }
    }
}
