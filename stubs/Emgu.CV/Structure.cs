// Stand-in for the Emgu.CV library (not served by any registry): the video and image calls this
// project makes, handed on to OpenCvSharp4 (the same OpenCV underneath).
namespace Emgu.CV.Structure
{
    /// <summary>
    /// A colour type of an Image: the number of channels it takes.
    /// </summary>
    public interface IColor
    {
        int Dimension { get; }
    }

    /// <summary>
    /// Blue, green, red: three channels in that order.
    /// </summary>
    public struct Bgr : IColor
    {
        public Bgr(double blue, double green, double red)
        {
            Blue = blue;
            Green = green;
            Red = red;
        }

        public double Blue { get; set; }
        public double Green { get; set; }
        public double Red { get; set; }

        public int Dimension => 3;
    }
}
