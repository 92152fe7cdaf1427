/*
 * Combines the LOD, material, diffuse, opacity and pickable-mesh caches into one entry point that
 * turns meshes and materials into render resources. AddMeshResource builds a mesh's LOD set and
 * pickable mesh, pairs them with the default material, and registers the resulting ResourceLocator
 * by its Id. Materials are looked up by Id first; only when missing do they get their diffuse and
 * opacity textures created before the material itself. Clear empties every cache and the locator
 * map.
 */
using System.Collections.Generic;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Global;

namespace AlbeDor.Engine3D.Core.Cache;

public class EngineResourceCache
{
    private readonly DxLodsResourceCache _dxLodsResourceCache;
    private readonly DxMaterialsResourceCache _dxMaterialsResourceCache;

    private readonly DxDiffuseTexturesResourceCache _dxDiffuseTexturesResourceCache;
    private readonly DxOpaqueTexturesResourceCache _dxOpaqueTexturesResourceCache;

    private readonly PickableMeshesResourceCache _pickableMeshesResourceCache;

    private readonly Dictionary<int, ResourceLocator> _resourceLocatorsMap;

    public EngineResourceCache(Dx11ResourceFactory resourceFactory)
    {
        var dx11 = resourceFactory;
        _dxLodsResourceCache = new DxLodsResourceCache(dx11);

        _dxDiffuseTexturesResourceCache = new DxDiffuseTexturesResourceCache(dx11);
        _dxMaterialsResourceCache = new DxMaterialsResourceCache();
        _dxOpaqueTexturesResourceCache = new DxOpaqueTexturesResourceCache(dx11);


        _pickableMeshesResourceCache = new PickableMeshesResourceCache();

        _resourceLocatorsMap = new Dictionary<int, ResourceLocator>();
    }

 
    public ResourceLocator AddMeshResource(LCMesh mesh)
    {
        var resourceLocator = CreateResources(mesh);
        AddResourceLocator(resourceLocator);
        return resourceLocator;
    }

    public void AddResourceLocator(ResourceLocator resourceLocator)
    {
        // TryAdd keeps the first locator for an Id and drops a later one with the same Id, though
        // AddMeshResource still returns the dropped instance.
        _resourceLocatorsMap.TryAdd(resourceLocator.Id, resourceLocator);
    }

    public ResourceLocator GetResourceLocator(int meshId, int materialId)
    {
        // A locator is found only when its Id, built from its LOD set and material hash codes,
        // equals this combination of the two ids.
        var hashCode = Helper.CombineHashCodes(meshId, materialId);
        return _resourceLocatorsMap.TryGetValue(hashCode, out var locator) ? locator : null;
    }

    public void Add(LCMaterial material)
    {
        CreateMaterialResource(material);
    }

    public DxMaterial GetMaterial(int lcMaterialId)
    {
        return _dxMaterialsResourceCache.GetDxMaterial(lcMaterialId);
    }

    private ResourceLocator CreateResources(LCMesh mesh)
    {
        var dxLods = _dxLodsResourceCache.CreateResource(mesh);

        var pickableMesh = _pickableMeshesResourceCache.CreateResource(mesh);

        // Every mesh locator starts with the default material; ResourceLocator's second
        // constructor can swap in another.
        var material = CreateMaterialResource(LCMaterial.Default);

        return new ResourceLocator(mesh.Description, dxLods, material, pickableMesh);
    }

    private DxMaterial CreateMaterialResource(LCMaterial material)
    {
        // Checking the material cache first avoids creating textures for a material that is
        // already built.
        var dxMaterial = GetMaterial(material.Id);
        if (dxMaterial != null)
        {
            return dxMaterial;
        }

        var diffuseTexture = _dxDiffuseTexturesResourceCache.CreateResource(material);
        var opacityTexture = _dxOpaqueTexturesResourceCache.CreateResource(material);

        dxMaterial = _dxMaterialsResourceCache.CreateResource(material, diffuseTexture, opacityTexture);

        return dxMaterial;
    }

    public void Clear(bool dispose)
    {
        // dispose is forwarded as cleanDefaults; among these caches only the diffuse cache acts on
        // it.
        _dxLodsResourceCache.Clear(dispose);
        _dxMaterialsResourceCache.Clear(dispose);
        _dxDiffuseTexturesResourceCache.Clear(dispose);
        _dxOpaqueTexturesResourceCache.Clear(dispose);
        _pickableMeshesResourceCache.Clear();
        _resourceLocatorsMap.Clear();
    }
}
