// Stand-in for the ImageFormats.NetStandard library (not served by any registry): loads a Targa
// (.tga) file into a System.Drawing bitmap, handing the decoding on to Pfim.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Pfim;

namespace ImageFormats.NetStandard
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// Decodes the image file at path (Targa or DDS) into a 32 bit ARGB bitmap.
        /// </summary>
        public static Bitmap Load(string path)
        {
            using var image = Pfim.Pfim.FromFile(path);
            if (image.Compressed)
                image.Decompress();

            var bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                var row = new byte[image.Width * 4];
                for (var y = 0; y < image.Height; y++)
                {
                    for (var x = 0; x < image.Width; x++)
                    {
                        var src = y * image.Stride + x * image.BitsPerPixel / 8;
                        var dst = x * 4;
                        switch (image.Format)
                        {
                            case Pfim.ImageFormat.Rgba32:
                                row[dst] = image.Data[src];
                                row[dst + 1] = image.Data[src + 1];
                                row[dst + 2] = image.Data[src + 2];
                                row[dst + 3] = image.Data[src + 3];
                                break;
                            case Pfim.ImageFormat.Rgb24:
                                row[dst] = image.Data[src];
                                row[dst + 1] = image.Data[src + 1];
                                row[dst + 2] = image.Data[src + 2];
                                row[dst + 3] = 0xFF;
                                break;
                            case Pfim.ImageFormat.Rgb8:
                                row[dst] = row[dst + 1] = row[dst + 2] = image.Data[src];
                                row[dst + 3] = 0xFF;
                                break;
                            case Pfim.ImageFormat.Rgba16: // 4 bits per channel, blue first
                                row[dst] = (byte)((image.Data[src] & 0x0F) * 17);
                                row[dst + 1] = (byte)((image.Data[src] >> 4) * 17);
                                row[dst + 2] = (byte)((image.Data[src + 1] & 0x0F) * 17);
                                row[dst + 3] = (byte)((image.Data[src + 1] >> 4) * 17);
                                break;
                            default: // 16 bit formats: 5 bits per channel, blue first
                                var pixel = image.Data[src] | image.Data[src + 1] << 8;
                                row[dst] = (byte)((pixel & 0x1F) << 3);
                                row[dst + 1] = (byte)((pixel >> 5 & (image.Format == Pfim.ImageFormat.R5g6b5 ? 0x3F : 0x1F)) << (image.Format == Pfim.ImageFormat.R5g6b5 ? 2 : 3));
                                row[dst + 2] = (byte)((pixel >> (image.Format == Pfim.ImageFormat.R5g6b5 ? 11 : 10) & 0x1F) << 3);
                                row[dst + 3] = image.Format == Pfim.ImageFormat.R5g5b5a1 && (pixel & 0x8000) == 0 ? (byte)0 : (byte)0xFF;
                                break;
                        }
                    }
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }

        /// <summary>
        /// Encodes the image in the given format.
        /// </summary>
        public static byte[] ToBytes(this Image image, System.Drawing.Imaging.ImageFormat format)
        {
            using var stream = new MemoryStream();
            image.Save(stream, format);
            return stream.ToArray();
        }
    }
}
