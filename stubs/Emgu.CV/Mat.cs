// Stand-in for the Emgu.CV library (not served by any registry): the video and image calls this
// project makes, handed on to OpenCvSharp4 (the same OpenCV underneath).
using System.Runtime.InteropServices;

namespace Emgu.CV
{
    /// <summary>
    /// An image or array that OpenCV functions read.
    /// </summary>
    public interface IInputArray
    {
    }

    /// <summary>
    /// An image or array that OpenCV functions write into.
    /// </summary>
    public interface IOutputArray : IInputArray
    {
    }

    /// <summary>
    /// An OpenCV matrix; wraps an OpenCvSharp Mat, whose contents a function may replace.
    /// </summary>
    public class Mat : IOutputArray, IDisposable
    {
        internal OpenCvSharp.Mat CvMat { get; }

        public Mat()
        {
            CvMat = new OpenCvSharp.Mat();
        }

        internal Mat(OpenCvSharp.Mat mat)
        {
            CvMat = mat;
        }

        public int Width => CvMat.Cols;

        public int Height => CvMat.Rows;

        public void CopyTo(IOutputArray dst)
        {
            CvMat.CopyTo(CvArrays.Output(dst));
        }

        /// <summary>
        /// The pixels as a managed array: [rows, cols, channels] for several channels, [rows, cols]
        /// for one, as Emgu gives them. Null for an empty matrix.
        /// </summary>
        public Array GetData()
        {
            if (CvMat.Empty())
            {
                return null;
            }
            if (CvMat.Depth() != OpenCvSharp.MatType.CV_8U)
            {
                throw new NotSupportedException("Only 8-bit matrices are read by this stand-in.");
            }
            // A view into a larger matrix has gaps between its rows; a clone is continuous.
            var continuous = CvMat.IsContinuous() ? CvMat : CvMat.Clone();
            int rows = continuous.Rows;
            int cols = continuous.Cols;
            int channels = continuous.Channels();
            var bytes = new byte[rows * cols * channels];
            Marshal.Copy(continuous.Data, bytes, 0, bytes.Length);
            Array result = channels == 1 ? new byte[rows, cols] : new byte[rows, cols, channels];
            Buffer.BlockCopy(bytes, 0, result, 0, bytes.Length);
            if (!ReferenceEquals(continuous, CvMat))
            {
                continuous.Dispose();
            }
            return result;
        }

        public void Dispose()
        {
            CvMat.Dispose();
        }
    }

    /// <summary>
    /// Finds the OpenCvSharp matrix behind an Emgu array.
    /// </summary>
    internal static class CvArrays
    {
        internal static OpenCvSharp.Mat Input(IInputArray array)
        {
            return array switch
            {
                Mat mat => mat.CvMat,
                IImage image => image.CvMat,
                _ => throw new ArgumentException("Unknown array type " + array?.GetType(), nameof(array))
            };
        }

        internal static OpenCvSharp.Mat Output(IOutputArray array)
        {
            return Input(array);
        }
    }
}
