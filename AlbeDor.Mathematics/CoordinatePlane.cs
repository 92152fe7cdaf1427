namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Coordinate plane.
    /// </summary>
    public enum CoordinatePlane
    {
        /// <summary>
        /// xy-plane.
        /// </summary>
        Xy = 3,

        /// <summary>
        /// xz-plane.
        /// </summary>
        Xz = 4,

        /// <summary>
        /// yz-plane.
        /// </summary>
        Yz = 5
    }
}
