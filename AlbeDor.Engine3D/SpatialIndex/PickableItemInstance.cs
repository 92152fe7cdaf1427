/*
 * Pairs a pickable mesh with its instance data and the world box computed for that instance.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex;

public readonly struct PickableItemInstance(PickableMesh item, NewInstanceData instance, BoundingBox bounds)
{
    public readonly PickableMesh Item = item;
    public readonly NewInstanceData Instance = instance;
    public readonly BoundingBox Bounds = bounds;
}
