namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Defines how the bounding volumes intersects or contain one another.
    /// </summary>
    public enum ContainmentType : byte
    {
        /// <summary>
        /// Represents the disjoint of bounding volumes.
        /// </summary>
        Disjoint = 0,

        /// <summary>
        /// Represents the containment of one volume to another.
        /// </summary>
        Contains = 1,

        /// <summary>
        /// Represents the intersection of bounding volumes.
        /// </summary>
        Intersects = 2
    }
}
