// Stand-in for the Emgu.CV library (not served by any registry): the video and image calls this
// project makes, handed on to OpenCvSharp4 (the same OpenCV underneath).
namespace Emgu.CV.CvEnum
{
    /// <summary>
    /// Video capture properties; the values are OpenCV's.
    /// </summary>
    public enum CapProp
    {
        PosFrames = 1,
        FrameWidth = 3,
        FrameHeight = 4,
        Fps = 5,
        FrameCount = 7
    }

    /// <summary>
    /// Image read modes; the values are OpenCV's.
    /// </summary>
    public enum ImreadModes
    {
        Color = 1
    }

    /// <summary>
    /// Interpolation methods; the values are OpenCV's.
    /// </summary>
    public enum Inter
    {
        Linear = 1
    }
}
