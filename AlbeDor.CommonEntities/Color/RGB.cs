/*
 * Immutable red, green, blue byte triple whose GetLevel returns the channel average as a float,
 * e.g. (255, 0, 0) gives 85.
 */
namespace AlbeDor.CommonEntities.Color
{
    public readonly record struct RGB(byte R, byte G, byte B)
    {
        public readonly byte R = R;
        public readonly byte G = G;
        public readonly byte B = B;

        public float GetLevel()
        {
            return (R + G + B) / 3f;
        }
    }
}
