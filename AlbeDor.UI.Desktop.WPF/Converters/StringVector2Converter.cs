/*
 * Converts a comma-separated string to a Vector2 for binding, and formats a Vector2 back into an
 * angle-bracketed string with two decimals.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Windows.Data;
using AlbeDor.ShaderEffects.Extensions;
namespace AlbeDor.UI.Desktop.WPF.Converters
{
    public class StringVector2Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string str)
            {
                return str.ToVector2(",");
            }
            return Vector2.Zero;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // The fixed "0.00" format rounds each component to two places. For example, (1.234, 5)
            // becomes "<1.23, 5.00>".
            string FloatFormat(float val) => val.ToString("0.00", CultureInfo.InvariantCulture);

            if (value is Vector2 vector)
            {
                string x = FloatFormat(vector.X);
                string y = FloatFormat(vector.Y);
                return $"<{x}, {y}>";
            }

            // A non-Vector2 value gives the string for zero.
            return "<0, 0>";
        }
    }
}
