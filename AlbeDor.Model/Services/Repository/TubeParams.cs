/*
 * Geometry of a tube-shaped item: its diameter, its length and its number of pixels.
 */
namespace AlbeDor.Model.Services.Repository
{
    public struct TubeParams
    {
        public float Diameter;
        public float Length;
        public int PixelCount;
    }
}
