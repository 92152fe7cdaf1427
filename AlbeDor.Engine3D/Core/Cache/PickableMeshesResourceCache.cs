/*
 * Keeps one PickableMesh per mesh Id, built from the mesh on first request and returned unchanged
 * afterwards. Clear only drops the references; nothing is disposed.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Cache;

public class PickableMeshesResourceCache : BaseCache<PickableMesh>
{
    private readonly Dictionary<int, PickableMesh> _pickableMeshResources;

    public PickableMeshesResourceCache()
    {
        _pickableMeshResources = new Dictionary<int, PickableMesh>();
    }

    public override PickableMesh CreateResource(LCMesh mesh)
    {
        var key = mesh.Id;
        if (!_pickableMeshResources.TryGetValue(key, out var pickableMesh))
        {
            var resource = new PickableMesh(mesh);
            // Later meshes with the same Id get this instance, even if their geometry differs.
            _pickableMeshResources.Add(key, resource);
            return resource;
        }

        return pickableMesh;
    }

    public override void Clear(bool cleanDefaults = false)
    {
        _pickableMeshResources.Clear();
    }
}
