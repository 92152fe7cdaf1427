/*
 * Bundles everything needed to draw one mesh: its description, LOD set, material and pickable
 * mesh. Its Id combines the LOD set and material hash codes and serves as the hash code, while
 * equality also requires the same surface subtype and render type. The second constructor copies a
 * locator with a different material, which yields a new Id.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.Global;

namespace AlbeDor.Engine3D.Core.Cache;

public class ResourceLocator
{
    public readonly int Id;
    public LCMeshDescription MeshDescription { get; }
    public DxLodSet Lods { get; }
    public DxMaterial Material { get; }
    public PickableMesh PickableMesh { get; }

    public ResourceLocator(LCMeshDescription meshDescription, DxLodSet lods, DxMaterial material, PickableMesh pickableMesh)
    {
        MeshDescription = meshDescription;
        Lods = lods;
        Material = material;
        PickableMesh = pickableMesh;
        Id = Helper.CombineHashCodes(lods.GetHashCode(), material.GetHashCode());
    }

    public ResourceLocator(ResourceLocator resourceLocator, DxMaterial material) : this(resourceLocator.MeshDescription,
        resourceLocator.Lods, material, resourceLocator.PickableMesh)
    {
    }

    public override int GetHashCode()
    {
        return Id;
    }

    public override bool Equals(object obj)
    {
        return obj is ResourceLocator other && other.Id == Id && other.MeshDescription.LumSurfaceSubType == MeshDescription.LumSurfaceSubType && other.MeshDescription.RenderType == MeshDescription.RenderType;
    }
}
