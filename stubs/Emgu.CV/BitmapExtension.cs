// Stand-in for the Emgu.CV library (not served by any registry): the video and image calls this
// project makes, handed on to OpenCvSharp4 (the same OpenCV underneath).
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public static class BitmapExtension
    {
        /// <summary>
        /// Copies a bitmap into an image of blue, green, red bytes (other colour types are not taken
        /// by this stand-in).
        /// </summary>
        public static Image<TColor, TDepth> ToImage<TColor, TDepth>(this Bitmap bitmap)
            where TColor : struct, IColor
            where TDepth : new()
        {
            if (typeof(TColor) != typeof(Bgr) || typeof(TDepth) != typeof(byte))
            {
                throw new NotSupportedException("Only Image<Bgr, byte> is made by this stand-in.");
            }
            int width = bitmap.Width;
            int height = bitmap.Height;
            var mat = new OpenCvSharp.Mat(height, width, OpenCvSharp.MatType.CV_8UC3);
            // 24 bpp GDI+ pixels lie in memory as blue, green, red: the layout of CV_8UC3.
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                var row = new byte[width * 3];
                long matStep = mat.Step();
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    Marshal.Copy(row, 0, mat.Data + (nint)(y * matStep), row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return new Image<TColor, TDepth>(mat);
        }
    }
}
