/*
 * Turns a comma-separated color string into a WPF Color for binding, and turns an edited Color
 * back into an angle-bracketed string. Convert scales each component from 0–1 up to a byte and
 * drops the fourth component. Any failure, or an empty or non-string value, falls back to white.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Windows.Data;
using System.Windows.Media;
using AlbeDor.ShaderEffects.Extensions;
namespace AlbeDor.UI.Desktop.WPF.Converters
{
    public class ColorStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is string colorStr && !string.IsNullOrEmpty(colorStr))
                {
                    // The string goes through the ToVector4 extension, and a null result becomes
                    // zero, which gives black. For example, a component of 0.5 gives 0.5*255 =
                    // 127.5, and the cast truncates it to 127.
                    Vector4 vector = colorStr.ToVector4(",") ?? Vector4.Zero;
                    return Color.FromRgb(
                        (byte)(vector.X * 255),
                        (byte)(vector.Y * 255),
                        (byte)(vector.Z * 255));
                }
            }
            catch { }

            return Colors.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Color color)
            {
                // Each byte is divided back to the 0–1 range and written with the invariant
                // culture, so a comma decimal separator can never clash with the list separator.
                // For example, R=255 becomes "1".
                string ToInvariant(byte c) => ((c / 255f).ToString(CultureInfo.InvariantCulture));
                // Alpha is always written as 1, because the Color's own alpha is ignored.
                return $"<{ToInvariant(color.R)},{ToInvariant(color.G)},{ToInvariant(color.B)}, 1>";
            }

            return "<0,0,0,0>";
        }
    }
}
