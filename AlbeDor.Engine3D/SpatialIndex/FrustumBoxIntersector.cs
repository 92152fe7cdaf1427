using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex
{
    public partial class FrustumBoxIntersector
    {
        /// <summary>
        /// A box counts when any part of it is inside the frustum.
        /// </summary>
        public bool Intersects(BoundingBox box)
        {
            return _frustum.Contains(box) != ContainmentType.Disjoint;
        }
    }
}
