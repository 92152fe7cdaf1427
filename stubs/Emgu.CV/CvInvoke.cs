// Stand-in for the Emgu.CV library (not served by any registry): the video and image calls this
// project makes, handed on to OpenCvSharp4 (the same OpenCV underneath).
using System.Drawing;
using Emgu.CV.CvEnum;

namespace Emgu.CV
{
    public static class CvInvoke
    {
        /// <summary>
        /// Reads an image file; an unreadable file gives an empty matrix.
        /// </summary>
        public static Mat Imread(string filename, ImreadModes loadType = ImreadModes.Color)
        {
            return new Mat(OpenCvSharp.Cv2.ImRead(filename, (OpenCvSharp.ImreadModes)(int)loadType));
        }

        /// <summary>
        /// Scales src into dst: to dsize, or by fx and fy where dsize is empty.
        /// </summary>
        public static void Resize(IInputArray src, IOutputArray dst, Size dsize, double fx = 0, double fy = 0, Inter interpolation = Inter.Linear)
        {
            OpenCvSharp.Cv2.Resize(CvArrays.Input(src), CvArrays.Output(dst), new OpenCvSharp.Size(dsize.Width, dsize.Height),
                fx, fy, (OpenCvSharp.InterpolationFlags)(int)interpolation);
        }
    }
}
