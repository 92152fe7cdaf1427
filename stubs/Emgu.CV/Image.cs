// Stand-in for the Emgu.CV library (not served by any registry): the video and image calls this
// project makes, handed on to OpenCvSharp4 (the same OpenCV underneath).
using Emgu.CV.Structure;

namespace Emgu.CV
{
    internal interface IImage
    {
        OpenCvSharp.Mat CvMat { get; }
    }

    /// <summary>
    /// A typed image: TColor gives the channels, TDepth the type of one channel value.
    /// </summary>
    public class Image<TColor, TDepth> : IOutputArray, IImage, IDisposable
        where TColor : struct, IColor
        where TDepth : new()
    {
        OpenCvSharp.Mat IImage.CvMat => _mat;

        private readonly OpenCvSharp.Mat _mat;

        internal Image(OpenCvSharp.Mat mat)
        {
            _mat = mat;
        }

        public void Dispose()
        {
            _mat.Dispose();
        }
    }
}
