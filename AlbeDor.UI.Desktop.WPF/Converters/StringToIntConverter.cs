/*
 * Shows a numeric string as a whole number and writes numbers back as whole-number strings. Both
 * directions use the invariant culture and truncate toward zero.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using AlbeDor.ShaderEffects.Extensions;
using AlbeDor.Global;
namespace AlbeDor.UI.Desktop.WPF.Converters
{
    public class StringToIntConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string str)
            {
                // The string is parsed as a float and not as an int, so decimals are accepted. For
                // example, "3.7" gives 3 and "-2.9" gives -2, while text that cannot be parsed
                // gives 0.
                return float.TryParse(str, CultureInfo.InvariantCulture, out float result) ? (int)result : 0;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is float f0)
            {
                return ((int)f0).ToString(CultureInfo.InvariantCulture);
            }
            if (value is double d0)
            {
                return ((int)d0).ToString(CultureInfo.InvariantCulture);
            }
            if (value is decimal m)
            {
                return ((int)m).ToString(CultureInfo.InvariantCulture);
            }
            // Any other type is written with its own ToString, and null gives "0".
            return value?.ToString() ?? "0";

        }
    }
}
