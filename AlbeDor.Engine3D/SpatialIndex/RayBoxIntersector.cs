/*
 * Wraps a ray as an IBoxIntersector so octree traversal can test node boxes against it.
 */
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex;

public class RayBoxIntersector(Ray ray) : IBoxIntersector
{
    private readonly Ray _ray = ray;

    public bool Intersects(BoundingBox box)
    {
        var ray = _ray;
        return Collision.RayIntersectsBox(ref ray, ref box);
    }
}
