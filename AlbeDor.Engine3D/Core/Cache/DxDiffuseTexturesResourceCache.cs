/*
 * Turns material diffuse textures into GPU texture resources through the resource factory, caching
 * one per texture Id so that materials sharing a texture share the resource. Null materials and
 * materials without diffuse textures all get one default texture built from a null source, which
 * is rebuilt if its view has been disposed. Clear disposes and forgets the cached textures, and
 * disposes the default only when asked.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Cache;

public class DxDiffuseTexturesResourceCache : BaseCache<DxDiffuseTexture>
{
    private readonly Dx11ResourceFactory _resourceFactory;
    private readonly Dictionary<int, DxDiffuseTexture> _dxDiffuseTexturesResources;

    private DxDiffuseTexture _defaultDiffuseTexture;

    public DxDiffuseTexturesResourceCache(Dx11ResourceFactory resourceFactory)
    {
        _resourceFactory = resourceFactory;
        _dxDiffuseTexturesResources = new Dictionary<int, DxDiffuseTexture>();
        _defaultDiffuseTexture = _resourceFactory.CreateDiffuseTexture(null);
    }

    public override DxDiffuseTexture CreateResource(LCMesh mesh)
    {
        return null;
    }

    public DxDiffuseTexture CreateResource(LCMaterial material)
    {
        if (material != null && material.HasDiffuseTextures())
        {
            var texture = material.DiffuseTexture;
            return CacheDiffuseTexture(texture);
        }
        if(_defaultDiffuseTexture.Texture2DView.IsDisposed)
        {
            _defaultDiffuseTexture = _resourceFactory.CreateDiffuseTexture(null);
        }
        return _defaultDiffuseTexture;
    }

    public override void Clear(bool cleanDefaults = false)
    {
        foreach (var pair in _dxDiffuseTexturesResources)
        {
            pair.Value?.Dispose();
        }
        _dxDiffuseTexturesResources.Clear();
        // The disposed default stays in the field; the next material request sees its disposed
        // view and builds a fresh one.
        if(cleanDefaults)
        {
            _defaultDiffuseTexture?.Dispose();
        }
    }

    private DxDiffuseTexture CacheDiffuseTexture(in LCTexture texture)
    {
        if (_dxDiffuseTexturesResources.TryGetValue(texture.Id, out var dxDiffuseTexture))
        {
            return dxDiffuseTexture;
        }

        var dxResource = _resourceFactory.CreateDiffuseTexture(texture);
        _dxDiffuseTexturesResources.Add(texture.Id, dxResource);

        return dxResource;
    }
}
