namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Represents the possible planes intersecting information.
    /// </summary>
    public enum PlaneIntersectionType
    {
        /// <summary>
        /// No member takes the value Shared; touching counts are carried elsewhere.
        /// </summary>
        Back = 0,

        Front = 1,

        Intersecting = 2
    }
}
