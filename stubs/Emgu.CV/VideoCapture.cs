// Stand-in for the Emgu.CV library (not served by any registry): the video and image calls this
// project makes, handed on to OpenCvSharp4 (the same OpenCV underneath).
using Emgu.CV.CvEnum;

namespace Emgu.CV
{
    /// <summary>
    /// Reads a video file.
    /// </summary>
    public class VideoCapture : IDisposable
    {
        private readonly OpenCvSharp.VideoCapture _capture;

        public VideoCapture(string fileName)
        {
            _capture = new OpenCvSharp.VideoCapture(fileName);
        }

        /// <summary>
        /// The value of a property; 0 where the backend does not know it.
        /// </summary>
        public double Get(CapProp index)
        {
            return _capture.Get((OpenCvSharp.VideoCaptureProperties)(int)index);
        }

        /// <summary>
        /// Sets a property, e.g. the index of the next frame to read.
        /// </summary>
        public bool Set(CapProp property, double value)
        {
            return _capture.Set((OpenCvSharp.VideoCaptureProperties)(int)property, value);
        }

        /// <summary>
        /// Reads the next frame into frame; false at the end of the video.
        /// </summary>
        public bool Read(IOutputArray frame)
        {
            return _capture.Read(CvArrays.Output(frame));
        }

        public void Dispose()
        {
            _capture.Dispose();
        }
    }
}
