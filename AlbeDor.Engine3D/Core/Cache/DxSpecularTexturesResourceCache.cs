/*
 * Holds a dictionary of specular textures keyed by int, which Clear disposes and empties. Both
 * CreateResource overloads return null without touching the dictionary, so callers receive no
 * specular texture from this cache.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Cache;

public class DxSpecularTexturesResourceCache : BaseCache<DxSpecularTexture>
{
    private readonly Dx11ResourceFactory _resourceFactory;
    private readonly Dictionary<int, DxSpecularTexture> _dxSpecularTexturesResources;

    public DxSpecularTexturesResourceCache(Dx11ResourceFactory resourceFactory)
    {
        _resourceFactory = resourceFactory;
        _dxSpecularTexturesResources = new Dictionary<int, DxSpecularTexture>();
    }

    public override DxSpecularTexture CreateResource(LCMesh mesh)
    {
        return null;
    }

    /// <summary>
    /// A null result matches the default of the optional specular parameter in the material cache.
    /// </summary>
    public DxSpecularTexture CreateResource(LCMaterial material)
    {
        return null;
    }

    public override void Clear(bool cleanDefaults = false)
    {
        foreach (var pair in _dxSpecularTexturesResources)
        {
            pair.Value?.Dispose();
        }

        _dxSpecularTexturesResources.Clear();
    }
}
