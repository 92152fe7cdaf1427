// Stand-in for the Emgu.CV library (not served by any registry): the video and image calls this
// project makes, handed on to OpenCvSharp4 (the same OpenCV underneath).
namespace Emgu.CV.Structure
{
    /// <summary>
    /// A colour type of an Image.
    /// </summary>
    public interface IColor
    {
    }

    /// <summary>
    /// Blue, green, red: three channels in that order.
    /// </summary>
    public struct Bgr : IColor
    {
    }
}
