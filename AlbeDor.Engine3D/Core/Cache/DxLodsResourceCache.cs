/*
 * Builds a four-slot LOD set for each mesh, turning each mesh LOD into a GPU resource through the
 * factory. LOD resources are cached by LOD Id and reused across sets, while each call returns a
 * new set. Clear disposes every cached LOD.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Cache;

public class DxLodsResourceCache :BaseCache<DxLodSet>
{
    private readonly Dx11ResourceFactory _resourceFactory;
    private readonly Dictionary<int, DxLod> _dxLodResources;

    public DxLodsResourceCache(Dx11ResourceFactory resourceFactory)
    {
        _resourceFactory = resourceFactory;
        _dxLodResources = new Dictionary<int, DxLod>();
    }

    public override DxLodSet CreateResource(LCMesh mesh)
    {
        var description = mesh.Description;

        var set = new DxLodSet(4, mesh.Id);
        for (var lod = 0; lod < set.Count; lod++)
        {
            var lcMeshLod = mesh.GetLod(lod);
            // A LOD the mesh lacks leaves its slot unset.
            if (lcMeshLod == null) continue;

            if (_dxLodResources.TryGetValue(lcMeshLod.Id, out var dxLod))
            {
                set.SetLod(lod, dxLod);
            }
            else
            {
                // Every LOD is built with the same mesh-wide description.
                var renderLod = _resourceFactory.CreateLod(lcMeshLod, description);
                _dxLodResources.Add(lcMeshLod.Id, renderLod);
                set.SetLod(lod, renderLod);
            }
        }

        return set;
    }

    /// <summary>
    /// cleanDefaults is ignored here.
    /// </summary>
    public override void Clear(bool cleanDefaults = false)
    {
        foreach (var dxResource in _dxLodResources.Values)
        {
            dxResource.Dispose();
        }
        _dxLodResources.Clear();
    }
}
