/*
 * Turns a file path into a frozen BitmapImage for display. TGA files are loaded and re-encoded as
 * PNG in memory, LCD and LCDZ files show the first PNG found in their visualization folder, and
 * the other listed extensions are read as raw bytes. Missing files, unsupported extensions and LCD
 * files without a PNG fall back to a shared preview image, or to null when the parameter turns the
 * fallback off. Any exception while loading is logged and yields null.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using AlbeDor.UI.ResourcesEmbedded;
using System.IO;
using System.Globalization;
using System.Linq;
using NLog;
using AlbeDor.Global;
using System.Drawing.Imaging;
using ImageFormats.NetStandard;

namespace AlbeDor.UI.Desktop.WPF.Converters
{
    public class FileToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Loaded once for the type and shared by every instance and every call.
        /// </summary>
        private static readonly BitmapImage PreviewImage = ResourceHelper.GetResourceBitmap("preview.png");

        private readonly string[] _imageExtensions =
        [
            ".jpg", ".jpeg", ".png", ".bmp", ".tga", ".gif", ".tif", ".tiff", ".lcdz", ".lcd",
        ];

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no parameter the preview fallback is on. Otherwise the parameter's text must
            // parse as a bool, such as "False" to get null instead.
            bool useDefaultImage = (parameter == null) || (bool.Parse(parameter.ToString() ?? ""));
            string filePath = (string)value;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                if (!useDefaultImage) return null;
                return PreviewImage;
            }

            var bitmapSource = new BitmapImage();

            byte[] imageBytes = null;
            try
            {
                var extension = Path.GetExtension(filePath);
                // Extension checks ignore case, so .TGA also takes this branch.
                if (extension.Equals(".tga", StringComparison.InvariantCultureIgnoreCase))
                {
                    using var tgaImage = BitmapExtensions.Load(filePath);
                    using var outputStream = new MemoryStream();
                    tgaImage.Save(outputStream, ImageFormat.Png);
                    outputStream.Position = 0;
                    bitmapSource.BeginInit();
                    bitmapSource.StreamSource = outputStream;
                    // OnLoad decodes the whole image during EndInit, so the memory stream can be
                    // disposed when its using scope ends at the return. Freeze makes the image
                    // read-only and usable from other threads.
                    bitmapSource.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapSource.EndInit();
                    bitmapSource.Freeze();
                    return bitmapSource;
                }

                if (!string.IsNullOrEmpty(filePath) && IsAvailableImageExtension(extension))
                {
                    if (extension.Equals(".lcd", StringComparison.InvariantCultureIgnoreCase) ||
                        extension.Equals(".lcdz", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The folder is derived from the directory that holds the LCD file. If
                        // that folder holds no PNG, imageBytes stays null.
                        var files = Directory.GetFiles(LCFileManager.GetVisualizationFolderPath(Path.GetDirectoryName(filePath)), "*.png");
                        if(files.Length > 0)
                            imageBytes = File.ReadAllBytes(files.First());
                    }
                    else
                        imageBytes = File.ReadAllBytes(filePath);
                }

                if (imageBytes == null)
                    return useDefaultImage ? PreviewImage : null;

                bitmapSource.BeginInit();
                bitmapSource.StreamSource = new MemoryStream(imageBytes);
                bitmapSource.CacheOption = BitmapCacheOption.OnLoad;
                bitmapSource.EndInit();
                bitmapSource.Freeze();
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                // Errors return null even when the preview fallback is enabled.
                return null;
            }
            
            return bitmapSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private bool IsAvailableImageExtension(string extension)
        {
            return _imageExtensions.Any(imageExtension => imageExtension.Equals(extension, StringComparison.InvariantCultureIgnoreCase));
        }
    }

}
