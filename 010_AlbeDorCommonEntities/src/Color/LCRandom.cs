namespace AlbeDor.CommonEntities.Color
{
    /// <summary>
    /// Random values for the effects' random colours and for dissolve blending, shared across
    /// threads.
    /// </summary>
    public static class LCRandom
    {
        /// <summary>
        /// A value from 0 to maxValue - 1.
        /// </summary>
        public static int RandomNext(int maxValue) => Random.Shared.Next(maxValue);

        public static byte RandomNextByte() => (byte)Random.Shared.Next(256);
    }
}
