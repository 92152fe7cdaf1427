namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Directions.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// -z.
        /// </summary>
        MinusZ = -3,

        /// <summary>
        /// -y.
        /// </summary>
        MinusY = -2,

        /// <summary>
        /// -x.
        /// </summary>
        MinusX = -1,

        /// <summary>
        /// +x.
        /// </summary>
        X = 0,

        /// <summary>
        /// +y.
        /// </summary>
        Y = 1,

        /// <summary>
        /// +z.
        /// </summary>
        Z = 2
    }
}
