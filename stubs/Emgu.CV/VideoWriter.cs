// Stand-in for the Emgu.CV library (not served by any registry): the video and image calls this
// project makes, handed on to OpenCvSharp4 (the same OpenCV underneath).
using System.Drawing;

namespace Emgu.CV
{
    /// <summary>
    /// Writes frames into a video file.
    /// </summary>
    public class VideoWriter : IDisposable
    {
        private readonly OpenCvSharp.VideoWriter _writer;

        /// <summary>
        /// apiPreference 0 lets OpenCV choose the backend; fourcc is the codec code of Fourcc.
        /// </summary>
        public VideoWriter(string fileName, int apiPreference, int fourcc, double fps, Size size, bool isColor)
        {
            _writer = new OpenCvSharp.VideoWriter(fileName, (OpenCvSharp.VideoCaptureAPIs)apiPreference,
                new OpenCvSharp.FourCC(fourcc), fps, new OpenCvSharp.Size(size.Width, size.Height), isColor);
        }

        /// <summary>
        /// The codec code of four characters, as OpenCV's CV_FOURCC packs it.
        /// </summary>
        public static int Fourcc(char c1, char c2, char c3, char c4)
        {
            return OpenCvSharp.FourCC.FromFourChars(c1, c2, c3, c4);
        }

        public void Write(IInputArray frame)
        {
            _writer.Write(CvArrays.Input(frame));
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }
}
