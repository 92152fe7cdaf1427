namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Represents the relationship between a point and a plane in 3D space.
    /// </summary>
    public enum PointToPlaneRelation : byte
    {
        /// <summary>
        /// Represents the relationship where a point lies on the front side of a plane. 
        /// This means the point is in the direction the plane's normal vector is pointing.
        /// </summary>
        Front = 0,

        /// <summary>
        /// Represents the relationship where a point lies on the back side of a plane. 
        /// This means the point is in the opposite direction of the plane's normal vector.
        /// </summary>
        Back = 1,

        /// <summary>
        /// Represents the relationship where a point lies exactly on the plane. 
        /// This happens when the point's coordinates satisfy the plane equation.
        /// </summary>
        Shared = 2
    }

}
