/*
 * Keeps DX bump-texture resources in an integer-keyed dictionary, together with a Dx11 resource
 * factory, and on Clear disposes every stored texture before emptying the dictionary.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Cache;

using System.Collections.Generic;

public class DxBumpTexturesResourceCache : BaseCache<DxBumpTexture>
{
    private readonly Dx11ResourceFactory _resourceFactory;
    private readonly Dictionary<int, DxBumpTexture> _dxBumpTexturesResources;

    public DxBumpTexturesResourceCache(Dx11ResourceFactory resourceFactory)
    {
        _resourceFactory = resourceFactory;
        _dxBumpTexturesResources = new Dictionary<int, DxBumpTexture>();
    }

    public override DxBumpTexture CreateResource(LCMesh mesh)
    {
        return null;
    }

    public DxBumpTexture CreateResource(LCMaterial material)
    {
        return null;
    }

    /// <summary>
    /// Each entry is disposed before the dictionary is emptied, so no texture is dropped
    /// undisposed; null entries are skipped, and cleanDefaults changes nothing here.
    /// </summary>
    public override void Clear(bool cleanDefaults = false)
    {
        foreach (var res in _dxBumpTexturesResources)
        {
            res.Value?.Dispose();
        }
        _dxBumpTexturesResources.Clear();
    }
}
