/*
 * Creates shadow data for a mesh through the static factory and keeps one instance per hash code,
 * disposing duplicates so that equal data share one object. Clear disposes every cached entry.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Cache;

public class DxShadowDataResourceCache : BaseCache<DxShadowData>
{
    private readonly Dx11ResourceFactory _resourceFactory;
    private readonly Dictionary<int, DxShadowData> _dxShadowDataResources;

    public DxShadowDataResourceCache(Dx11ResourceFactory resourceFactory)
    {
        _resourceFactory = resourceFactory;
        _dxShadowDataResources = new Dictionary<int, DxShadowData>();
    }

    public override DxShadowData CreateResource(LCMesh mesh)
    {
        var shadowData = Dx11ResourceFactory.CreateShadowData(mesh);
        // Two shadow data objects share an entry whenever their GetHashCode values match; the key
        // is that hash alone, not the mesh Id.
        var hashCode = shadowData.GetHashCode();

        // When the hash already exists the freshly created object is disposed and the cached one
        // returned.
        if (_dxShadowDataResources.TryAdd(hashCode, shadowData))
        {
            return shadowData;
        }
        else
        {
            shadowData.Dispose();
            return _dxShadowDataResources[hashCode];
        }
    }

    public override void Clear(bool cleanDefaults = false)
    {
        foreach (var pair in _dxShadowDataResources)
        {
            pair.Value?.Dispose();
        }

        _dxShadowDataResources.Clear();
    }

    private int GetHashCode(LCMesh mesh)
    {
        return -1;
    }
}
