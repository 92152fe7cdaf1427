/*
 * Single-method test of whether a given bounding box intersects the implementer.
 */
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex;

#nullable enable

public interface IBoxIntersector
{
        bool Intersects(BoundingBox box);
}
