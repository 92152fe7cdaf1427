/*
 * Holds the two limits that stop octree subdivision, a minimum cell diagonal and a maximum depth;
 * Default uses 0.01 and 20.
 */
namespace AlbeDor.Engine3D.SpatialIndex
{
    public readonly struct OctreeParams
    {
        private const float DefaultMinimumCellSize = 0.01f;
        public readonly float MinimumCellSize;

        private const int DefaultMaximumRecursionDepth = 20;
        public readonly int MaximumRecursionDepth;

        private OctreeParams(float minimumCellSize, int maximumRecursionDepth)
        {
            MinimumCellSize = minimumCellSize;
            MaximumRecursionDepth = maximumRecursionDepth;
        }

        public static OctreeParams Default = new OctreeParams(DefaultMinimumCellSize, DefaultMaximumRecursionDepth);
    }
}
