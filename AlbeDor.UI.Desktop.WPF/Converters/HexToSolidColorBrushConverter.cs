/*
 * Converts a hex color string into a SolidColorBrush for one-way bindings, falling back to a black
 * brush whenever the input cannot be used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NLog;

namespace AlbeDor.UI.Desktop.WPF.Converters
{
    public class HexToSolidColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value fails this cast before the try block.
            string item = (string)value;
            // Null, or text without a leading '#', skips parsing and gives black, so named colors
            // such as Red are never parsed.
            if (item == null || !item.StartsWith("#"))
                return new SolidColorBrush(Colors.Black);

            try
            {
                // ColorConverter accepts forms such as #RGB, #RRGGBB and #AARRGGBB; for example,
                // #FF0000 becomes opaque red. A malformed string such as #GG0000 throws and is
                // caught below.
                return new SolidColorBrush(
                    (Color)ColorConverter.ConvertFromString(item));
            }
            catch (Exception e)
            {
                // The failure is logged and black is returned, so a bad string never breaks the
                // binding.
                LogManager.GetCurrentClassLogger().Error(e);
                return new SolidColorBrush(Colors.Black);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private BitmapSource CreateBitmapSource(Color color, int width, int height)
        {

            BitmapPalette myPalette = new BitmapPalette(new List<System.Windows.Media.Color> { Colors.Red, Colors.Blue, Colors.Green });

            // Creates a new empty image with the pre-defined palette
            WriteableBitmap bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, myPalette);

            byte[,,] pixels = new byte[height, width, 4];

            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    // Fill image with color
                    pixels[row, col, 0] = color.B; // B
                    pixels[row, col, 1] = color.G; // G
                    pixels[row, col, 2] = color.R; // R
                    pixels[row, col, 3] = 0; // Alpha
                }
            }

            return bitmap;
        }
    }
}
