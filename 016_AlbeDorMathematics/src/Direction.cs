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
        Z = 2,

        // Other names the engine uses for the same axes.
        NegX = MinusX,
        NegY = MinusY,
        NegZ = MinusZ,
        Horizontal = X,
        Vertical = Y,
        // The gizmo builders model their parts along +x and turn them onto these: Down keeps +x,
        // Forward gives +y, Back +z, Right -y, Left -z; Up only turns about x.
        Down = X,
        Forward = Y,
        Back = Z,
        Up = MinusX,
        Right = MinusY,
        Left = MinusZ
    }
}
