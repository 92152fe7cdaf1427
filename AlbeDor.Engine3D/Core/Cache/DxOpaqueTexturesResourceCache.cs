/*
 * Turns material opacity textures into GPU resources through the factory, caching one per texture
 * Id. Null materials and materials without an opacity texture share a default built from a null
 * source, which is rebuilt if its view has been disposed.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Cache;

public class DxOpaqueTexturesResourceCache : BaseCache<DxOpaqueTexture>
{
    private readonly Dx11ResourceFactory _resourceFactory;
    private readonly Dictionary<int, DxOpaqueTexture> _dxOpaqueTexturesResources;
    private DxOpaqueTexture _defaultOpaqueTexture;

    public DxOpaqueTexturesResourceCache(Dx11ResourceFactory resourceFactory)
    {
        _resourceFactory = resourceFactory;
        _dxOpaqueTexturesResources = new Dictionary<int, DxOpaqueTexture>();
        _defaultOpaqueTexture = _resourceFactory.CreateOpaqueTexture(null);
    }

    /// <summary>
    /// Meshes never yield an opacity texture; this overload returns null.
    /// </summary>
    public override DxOpaqueTexture CreateResource(LCMesh mesh)
    {
        return null;
    }

    public DxOpaqueTexture CreateResource(LCMaterial material)
    {
        if (material != null && material.HasOpacityTexture())
        {
            return CacheOpacityTexture(material.OpacityTexture);
        }
        if(_defaultOpaqueTexture.Texture2DView.IsDisposed)
        {
            _defaultOpaqueTexture = _resourceFactory.CreateOpaqueTexture(null);
        }
        return _defaultOpaqueTexture;

    }

    /// <summary>
    /// Disposes only the cached textures; the default is never disposed here, whatever
    /// cleanDefaults says.
    /// </summary>
    public override void Clear(bool cleanDefaults = false)
    {
        foreach (var pair in _dxOpaqueTexturesResources)
        {
            pair.Value?.Dispose();
        }

        _dxOpaqueTexturesResources.Clear();
    }

    /// <summary>
    /// A texture Id seen before returns the existing resource, so the factory runs once per Id
    /// until Clear.
    /// </summary>
    private DxOpaqueTexture CacheOpacityTexture(LCTexture texture)
    {
        if (_dxOpaqueTexturesResources.TryGetValue(texture.Id, out var dxOpaqueTexture))
        {
            return dxOpaqueTexture;
        }

        var dxResource = _resourceFactory.CreateOpaqueTexture(texture);
        _dxOpaqueTexturesResources.Add(texture.Id, dxResource);

        return dxResource;
    }
}
