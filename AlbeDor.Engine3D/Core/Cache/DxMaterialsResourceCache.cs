/*
 * Caches GPU materials by material Id, built by the static factory method from the given textures.
 * The first call for an Id decides the textures; later calls with the same Id return that material
 * and ignore the textures passed. GetDxMaterial returns null for unknown Ids, mesh requests throw
 * NotSupportedException, and Clear disposes all cached materials.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Cache;

public class DxMaterialsResourceCache : BaseCache<DxMaterial>
{
    private readonly Dictionary<int, DxMaterial> _dxMaterialResources = new Dictionary<int, DxMaterial>();

    public DxMaterial GetDxMaterial(int id)
    {
        _dxMaterialResources.TryGetValue(id, out var material);
        return material;
    }

    public DxMaterial CreateResource(LCMaterial material, DxDiffuseTexture diffuseTexture, DxOpaqueTexture opacityTexture, DxSpecularTexture specularTexture = null, DxBumpTexture bumpTexture = null)
    {
        if (_dxMaterialResources.TryGetValue(material.Id, out var dxResource))
        {
            return dxResource;
        }

        dxResource = Dx11ResourceFactory.CreateMaterial(material, diffuseTexture, opacityTexture, specularTexture, bumpTexture);
        _dxMaterialResources.Add(material.Id, dxResource);

        return dxResource;
    }

    public override DxMaterial CreateResource(LCMesh mesh)
    {
        throw new System.NotSupportedException();
    }

    public override void Clear(bool cleanDefaults = false)
    {
        foreach (var dxResource in _dxMaterialResources.Values)
        {
            dxResource.Dispose();
        }
        _dxMaterialResources.Clear();
    }
}
