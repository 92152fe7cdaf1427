namespace AlbeDor.Mathematics
{
    /// <summary>
    /// The bounding cube planes
    /// </summary>
    public enum BoundingBoxPlane
    {
        /// <summary>
        /// None
        /// </summary>
        None = -1,

        /// <summary>
        /// Left
        /// </summary>
        Left = 0,
        
        /// <summary>
        /// Right
        /// </summary>
        Right = 1,
        
        /// <summary>
        /// Top
        /// </summary>
        Top = 2,
        
        /// <summary>
        /// Bottom
        /// </summary>
        Bottom = 3,
        
        /// <summary>
        /// Near
        /// </summary>
        Near = 4,
        
        /// <summary>
        /// Far
        /// </summary>
        Far = 5,
    }
}
