/*
 * Keeps engine light data in step with scene lamps and sends it to a DxRenderer. A lamp with
 * ParentId 0 gets its own EngineLightSource keyed by its Id. Lamps under a node share one keyed by
 * the node Id, built from the first lamp's texture. Each supported lamp adds one
 * LightSourceInstance, or one per pixel when PixelCount is above 1. Add, update and remove calls
 * change these maps under _locker, may queue a voxel grid rebuild on a background task, and call
 * BindLightSourceData, which numbers instances and uploads instance, IES and shadow data.
 * Begin/EndTransformation hold voxel rebuilds back until the transformation ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Engine3D.Renderer.Renderers.DirectX;
using AlbeDor.Engine3D.SpatialIndex;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Core.LightManagement;

public class LightManager
{
    /// <summary>
    /// Engine light sources by internal id; ids come from _nextLightSourceId and are not reused
    /// until Clear resets the counter.
    /// </summary>
    private readonly Dictionary<int, EngineLightSource> _lightSources;
    /// <summary>
    /// Maps a scene object id (a standalone lamp's Id or a cluster node's Id) to its key in
    /// _lightSources; GetLightSource needs both lookups to succeed.
    /// </summary>
    private readonly Dictionary<int, int> _sceneObjectsToLightSourcesMap;

    /// <summary>
    /// Instance indices of shadow casters, refilled by BindLightSourceData only while UseShadows is
    /// on and passed to the renderer by UpdateShadows.
    /// </summary>
    private readonly List<int> _shadowMapIndices;

    private volatile int _nextLightSourceId;

    private DxRenderer _renderer;

    private readonly bool _useVoxels;
    private bool _useShadows;
    /// <summary>
    /// While true, Rebuild does nothing; EndTransformation clears it and queues one rebuild.
    /// </summary>
    private bool _transformationMode;

    private readonly IBackgroundTaskManager _backgroundTaskManager;
    private readonly VoxelGrid _voxelGrid;

    // Held by the background voxel rebuild and by the main-thread calls that add, move or remove
    // light sources or renumber their instances.
    private readonly object _locker = new();

    public bool UseShadows
    {
        get => _useShadows;
        set
        {
            // Turning shadows off pushes an empty shadow list to the renderer.
            if (value == _useShadows)
            {
                return;
            }
            
            // Set before binding so that BindLightSourceData sees shadows on and collects the
            // indices that are then sent.
            _useShadows = value;

            if (_useShadows)
            {
                BindLightSourceData(bindIes: false);
                UpdateShadows();
            }
            else
            {
                _shadowMapIndices.Clear();
                UpdateShadows();
            }
        }
    }

    public LightManager(
        bool useVoxels,
        IBackgroundTaskManager backgroundTaskManager,
        SceneSpatialIndex sceneSpatialIndex)
    {
        _useVoxels = useVoxels;
        _lightSources = new Dictionary<int, EngineLightSource>();
        _sceneObjectsToLightSourcesMap = new Dictionary<int, int>();
        _shadowMapIndices = new List<int>();
        
        _voxelGrid = new VoxelGrid(sceneSpatialIndex);

        _backgroundTaskManager = backgroundTaskManager;
    }

    public void AddLightSources(List<Node> nodes, List<LightSource> lightSources)
    {
        lock (_locker)
        {
            bool isChanged = false;

            // Children are grouped by ParentId so that a node's whole group is created in one
            // AddLampsCluster call.
            var lampIndex = new Dictionary<int, List<LightSource>>();

            foreach (var lampInstance in lightSources)
            {
                // Standalone lamp
                if (lampInstance.ParentId == 0)
                {
                    AddStandaloneLamp(lampInstance);
                    isChanged = true;
                }
                else // Add it to the index, will process it later under the right ParentId node
                {
                    if (lampIndex.TryGetValue(lampInstance.ParentId, out var values))
                    {
                        values.Add(lampInstance);
                    }
                    else
                    {
                        lampIndex.Add(lampInstance.ParentId, new List<LightSource> { lampInstance });
                    }
                }
            }

            // A node creates a cluster only when some lamp in this batch names it as parent; its
            // group is then removed from the index so the second pass does not add it again.
            foreach (Node node in nodes)
            {
                if (lampIndex.TryGetValue(node.Id, out var values))
                {
                    AddLampsCluster(node, values); // Lamp group
                    lampIndex.Remove(node.Id);
                    isChanged = true;
                }
            }

            // Second pass - add any remaining lamp instances
            foreach (var kv in lampIndex)
            {
                // Lamps whose parent node was not in this batch join a cluster created earlier;
                // without a known cluster they are dropped.
                AddLampsInstances(kv.Value);
                isChanged = true;
            }

            // isChanged is set for any attempted add, even one that turned out unsupported. A
            // change rebuilds voxels and re-sends IES data, since new light sources can carry new
            // textures.
            if (isChanged)
            {
                Rebuild();
                BindLightSourceData(bindIes: true);
            }
            lampIndex.Clear();
        }
    }

    public void UpdateLightSources(
        List<Node> nodes, 
        List<LightSource> lightSources, 
        bool rebuildVoxels)
    {
        lock (_locker)
        {
            bool isChanged = false;

            // Update lamp cluster positions
            foreach (var node in nodes)
            {
                // Only nodes that own a cluster report true; the stored node is replaced, so
                // instances are recomputed from the new one.
                isChanged |= TransformLampsCluster(node);
            }

            var lamps = new List<LightSource>();
            foreach (var lampInstance in lightSources)
            {
                if (lampInstance.ParentId == 0)
                {
                    TransformStandaloneLamp(lampInstance);
                }
                else
                {
                    lamps.Add(lampInstance);
                }

                // Any lamp in the list counts as a change, whether or not a light source was found
                // for it.
                isChanged = true;
            }
            TransformLampsInstances(lamps);

            if (!isChanged)
            {
                return;
            }

            // The voxel rebuild follows the caller's flag. Instance data is always re-sent, but
            // IES textures are not, because moving creates no new light source.
            if (rebuildVoxels)
            {
                Rebuild();
            }
            BindLightSourceData(bindIes: false);
        }
    }
    
    public void RemoveLightSources(List<Node> nodes, List<LightSource> lightSources)
    {
        lock (_locker)
        {
            bool needRebuild = false;
            bool isChanged = false;
            var lamps = new List<LightSource>();
            foreach (var lampInstance in lightSources)
            {
                // Standalone lamp
                if (lampInstance.ParentId == 0)
                {
                    RemoveStandaloneLamp(lamp: lampInstance);
                    needRebuild = true;
                    isChanged = true;
                }
                else
                {
                    lamps.Add(lampInstance);
                }
            }

            // Single instances are removed from their parent cluster before any node in nodes is
            // removed.
            if (lamps.Count > 0)
            {
                RemoveLampsInstances(lampInstances: lamps);
                isChanged = true;
            }

            foreach (Node node in nodes)
            {
                bool removed = RemoveLampsCluster(cluster: node); // Lamp group
                isChanged |= removed;
                needRebuild |= removed;
            }

            // needRebuild only decides whether IES data is re-sent; Rebuild runs on any change.
            // Removing instances alone leaves the IES list as it was.
            if (isChanged)
            {
                Rebuild();
                BindLightSourceData(bindIes: needRebuild);
            }
            lamps.Clear();
        }
    }

    public void Clear()
    {
        lock (_locker)
        {
            // Each light source is cleared before the maps are dropped. Nothing is sent to the
            // renderer here, and _shadowMapIndices keeps its contents until the next
            // BindLightSourceData.
            foreach (var lampSource in _lightSources.Values)
            {
                lampSource.Clear();
            }

            _lightSources.Clear();
            _sceneObjectsToLightSourcesMap.Clear();
            _nextLightSourceId = 0;
        }
    }

    public void SetRenderer(DxRenderer renderer)
    {
        _renderer = renderer;
    }

    public void UpdateVoxelSettings(float voxelSize)
    {
        if (!_useVoxels)
        {
            return;
        }

        // Only a size change beyond LCMath.NearEqual's tolerance queues a rebuild. It is queued
        // directly, not through Rebuild, so it also runs in transformation mode.
        if (!LCMath.NearEqual(_voxelGrid.VoxelSize, voxelSize))
        {
            _voxelGrid.VoxelSize = voxelSize;
            RebuildVoxelGridTask();
        }
    }

    public void BeginTransformation()
    {
        if (!_useVoxels)
        {
            return;
        }

        _transformationMode = true;
    }

    public void EndTransformation()
    {
        if (!_useVoxels)
        {
            return;
        }
        _transformationMode = false;
        RebuildVoxelGridTask();
    }

    private void AddStandaloneLamp(LightSource lamp)
    {
        if (!lamp.Supported())
        {
            return;
        }

        // A lamp Id that is already mapped is ignored, so adding the same lamp twice keeps the
        // first light source.
        if (_sceneObjectsToLightSourcesMap.ContainsKey(lamp.Id))
        {
            return;
        }

        var engSrc = CreateEngineLightSource(lamp);
        // Without texture data there is no light source and no map entry, and the id counter is
        // not advanced.
        if (engSrc == null)
        {
            return;
        }


        int lightSourceId = _nextLightSourceId++;

        _lightSources.Add(lightSourceId, engSrc);
        _sceneObjectsToLightSourcesMap.Add(lamp.Id, lightSourceId);

        
        // PixelCount 1 makes one instance with pixel index -1. Larger counts make one instance per
        // pixel, 0 to PixelCount-1. A count of 0 or less makes none, though the light source stays
        // registered.
        if (lamp.PixelCount == 1)
        {
            var instance = new LightSourceInstance(lamp, engSrc);
            instance.Update(lamp, pixelIndex: -1);
            engSrc.AddInstance(lamp, instance);
        }
        else
        {
            for (int i = 0; i < lamp.PixelCount; i++)
            {
                var instance = new LightSourceInstance(lamp, engSrc);
                instance.Update(lamp, pixelIndex: i);
                engSrc.AddInstance(lamp, instance);
            }
        }
    }

    private void AddLampsCluster(Node cluster, List<LightSource> lampInstances)
    {
        if (!lampInstances.Any())
        {
            return;
        }
        
        // The first lamp decides support and supplies the texture for the whole cluster; if it
        // fails, no lamp of the group is added.
        var lamp = lampInstances[0];
        if (!lamp.Supported())
        {
            return;
        }

        var engSrc = CreateEngineLightSource(lamp);
        if (engSrc == null)
        {
            return;
        }
        
        // SceneObject must be set before AddLampsInstances, which finds the cluster through
        // GetLightSource and skips sources without a SceneObject.
        engSrc.SceneObject = cluster;

        int lightSourceId = _nextLightSourceId++;

        _lightSources.Add(lightSourceId, engSrc);
        _sceneObjectsToLightSourcesMap.Add(cluster.Id, lightSourceId);

        AddLampsInstances(lampInstances);
    }

    private void AddLampsInstances(List<LightSource> lampInstances)
    {
        // Each lamp is attached through its own ParentId, so lamps of one list can land in
        // different clusters.
        foreach (var instance in lampInstances)
        {
            var lightSource = GetLightSource(instance.ParentId);
            var cluster = lightSource?.SceneObject;
            if (cluster != null)
            {
                AddLampInstance(cluster, instance, lightSource);
            }
        }
    }

    private static void AddLampInstance(
        Node cluster,
        LightSource lamp,
        EngineLightSource lightSource)
    {
        // Unsupported lamps inside a cluster are skipped one by one; the same pixel rule as for
        // standalone lamps applies.
        if (!lamp.Supported())
        {
            return;
        }
        
        if (lamp.PixelCount == 1)
        {
            var instance = new LightSourceInstance(lamp, lightSource);
            instance.UpdateFromCluster(cluster, lamp, pixelIndex: -1);
            lightSource.AddInstance(lamp, instance);
        }
        else
        {
            for (int i = 0; i < lamp.PixelCount; i++)
            {
                var instance = new LightSourceInstance(lamp, lightSource);
                instance.UpdateFromCluster(cluster, lamp, pixelIndex: i);
                lightSource.AddInstance(lamp, instance);
            }
        }
    }

    private void TransformStandaloneLamp(LightSource lamp)
    {
        var engSrc = GetLightSource(lamp.Id);
        if (engSrc == null)
        {
            return;
        }

        // Section indices are handed out in the order GetLightSourceInstances yields the
        // instances, from -1 for single-pixel lamps and 0 otherwise. That order must follow
        // creation order for each section to keep its place.
        int sectionIndex = lamp.PixelCount == 1 ? -1 : 0;
        foreach (var instance in engSrc.GetLightSourceInstances(lamp.Id))
        {
            instance.Update(lamp, sectionIndex++);
        }
    }

    private bool TransformLampsCluster(Node cluster)
    {
        var lightSource = GetLightSource(cluster.Id);
        if (lightSource == null)
        {
            return false;
        }
        lightSource.SceneObject = cluster;

        // Section numbering restarts at 0 for each group. Each instance uses the lamp it stores,
        // not the lamps passed to UpdateLightSources.
        foreach (var group in lightSource.SceneObjectsToInstancesMap.Values)
        {
            var sectionIndex = 0;
            foreach (int instanceId in group)
            {
                var instance = lightSource.Instances[instanceId];
                var lamp = instance.GetLamp();
                instance.UpdateFromCluster(cluster, lamp, lamp.PixelCount == 1 ? -1 : sectionIndex++);
            }
        }

        return true;
    }

    private void TransformLampsInstances(List<LightSource> lamps)
    {
        foreach (var lamp in lamps)
        {
            var lightSource = GetLightSource(lamp.ParentId);
            var cluster = lightSource?.SceneObject;

            // Lamps whose parent cluster is unknown or has no SceneObject are left untouched.
            if (cluster != null)
            {
                int sectionIndex = lamp.PixelCount == 1 ? -1 : 0;
                foreach (var instance in lightSource.GetLightSourceInstances(lamp.Id))
                {
                    instance.UpdateFromCluster(cluster, lamp, sectionIndex++);
                }
            }
        }
    }

    /// <summary>
    /// Runs without _locker. Clustered lamps are looked up by ParentId, others by Id, and instance
    /// k gets lamp.ColorId + k. Example: ColorId 10 with 3 pixels gives 10, 11, 12. Nothing is sent
    /// to the renderer here.
    /// </summary>
    public void UpdateLightSourceInstancesColorIds(List<LightSource> lamps)
    {
        if (_sceneObjectsToLightSourcesMap.Count == 0)
        {
            return;
        }

        foreach (var lamp in lamps)
        {
            var lightSource = lamp.ParentId > 0 ? GetLightSource(lamp.ParentId) : GetLightSource(lamp.Id);
            if (lightSource != null)
            {
                int sectionIndex = 0;
                foreach (var instance in lightSource.GetLightSourceInstances(lamp.Id))
                {
                    instance.ColorId = lamp.ColorId + (sectionIndex++);
                }
            }
        }
    }

    private void RecalculateBounds()
    {
        // Called under _locker from RebuildVoxelGrid before instances are collected.
        foreach (var lightSource in _lightSources.Values)
        {
            foreach (var instance in lightSource.Instances.Values)
            {
                instance.UpdateBounds();
            }
        }

    }

    /// <summary>
    /// Runs without _locker and only sets Visible to 1 or 0. RebuildVoxelGrid still includes
    /// instances with Visible 0, while GetLightIntensityAt skips them.
    /// </summary>
    public void UpdateLightSourceInstancesVisibility(bool visible, IEnumerable<LightSource> lamps)
    {
        if (_sceneObjectsToLightSourcesMap.Count == 0)
        {
            return;
        }

        foreach (var lamp in lamps)
        {
            var lightSource = lamp.ParentId > 0 ? GetLightSource(lamp.ParentId) : GetLightSource(lamp.Id);
            if (lightSource?.GetLightSourceInstances(lamp.Id) is { } instances)
            {
                foreach (var instance in instances)
                {
                    instance.Visible = visible ? 1.0f : 0.0f;
                }
            }
        }
    }

    private void RemoveStandaloneLamp(LightSource lamp)
    {
        RemoveLamp(lamp.Id);
    }

    private bool RemoveLampsCluster(Node cluster)
    {
        // A node that owns no cluster returns false, which leaves isChanged and needRebuild
        // unchanged in RemoveLightSources.
        return RemoveLamp(cluster.Id);
    }

    private void RemoveLampsInstances(List<LightSource> lampInstances)
    {
        foreach (var instance in lampInstances)
        {
            // An instance whose parent is unknown is skipped.
            GetLightSource(instance.ParentId)?.RemoveInstance(lamp: instance);
        }
    }

    public void BindLightSourceData(bool bindIes)
    {
        if (_renderer == null)
        {
            return;
        }

        lock (_locker)
        {
            // Index and ShadowIndex are reassigned here across all light sources in enumeration
            // order, so both shift when light sources are added or removed.
            var lightSourceInstanceData = new List<float[]>();
            int lightSourceInstanceIndex = 0;
            int shadowIndex = 0;

            var iesPaths = new List<string>();

            _shadowMapIndices.Clear();

            var iesData = new List<float[]>();

            foreach (var lamp in _lightSources.Values)
            {
                // Light sources sharing an IesPath share one iesId, its position in iesPaths;
                // example: paths A, B, A give ids 0, 1, 0. With bindIes, iesData grows in step
                // with iesPaths, so the same id indexes the uploaded textures; without it, only
                // ids are computed.
                int idIndex = iesPaths.IndexOf(lamp.IesPath);

                int iesId;
                if (idIndex > -1)
                {
                    iesId = idIndex;
                }
                else
                {
                    iesPaths.Add(item: lamp.IesPath);
                    if (bindIes)
                    {
                        iesData.Add(item: lamp.IesData);
                    }

                    iesId = iesPaths.Count - 1;
                }

                foreach (var instance in lamp.Instances.Values)
                {
                    instance.Index = lightSourceInstanceIndex;

                    // Shadow casters get consecutive shadow indices 0, 1, 2 and so on, others get
                    // -1. Only casters' instance indices enter _shadowMapIndices, and only when
                    // shadows are on.
                    instance.ShadowIndex = instance.CastShadows ? shadowIndex++ : -1;

                    if (UseShadows && instance.ShadowIndex > -1)
                    {
                        _shadowMapIndices.Add(instance.Index);
                    }

                    lightSourceInstanceData.Add(instance.GetDataForEngine(iesId));
                
                    lightSourceInstanceIndex++;
                }
            }

            // Uploads go in order: IES textures, then shadows, then instance data.
            if (bindIes)
            {
                _renderer.UpdateIesData(iesData);
            }

            if (UseShadows)
            {
                UpdateShadows();
            }

            _renderer.UpdateLightSourceData(lightSourceInstanceData);
        }
    }

    /// <summary>
    /// Does nothing without a renderer.
    /// </summary>
    public void UpdateShadows()
    {
        _renderer?.UpdateShadows(_shadowMapIndices);
    }

    private void RebuildVoxelGridTask()
    {
        // Wraps RebuildVoxelGrid in a VoxelGridRebuild background task. An exception while
        // creating or starting it is swallowed, and the rebuild is then skipped.
        try
        {
            var backgroundTask = new BackgroundTask(BackgroundTaskType.VoxelGridRebuild, RebuildVoxelGrid);
            _backgroundTaskManager.StartTask(backgroundTask);
        }
        catch (Exception)
        {
            // ignored
        }
    }

    public float GetLightIntensityAt(Vector3 position, Vector3 normal)
    {
        float intensity = 0.0f;

        foreach (var lightSource in _lightSources.Values)
        {
            foreach (var instance in lightSource.Instances.Values)
            {
                // Instances with Visible 0 or less add nothing; others add their bilinearly
                // sampled intensity scaled by Visible. Runs without _locker.
                if (!(instance.Visible <= 0.0f))
                {
                    intensity += VoxelGridHelper.GetIntensityOf(position, instance, normal, samplingMethod: VoxelGridHelper.SamplingMethod.Bilinear) * instance.Visible;
                }
            }
        }

        return intensity;
    }

    /// <summary>
    /// Sums instance counts over all light sources.
    /// </summary>
    private int GetNumberOfLightSourceInstances()
    {
        return _lightSources.Values.Sum(lightSource => lightSource.Instances.Count);
    }

    private EngineLightSource GetLightSource(int sceneObjectId)
    {
        // Two steps: scene object id to internal id, then internal id to light source; either miss
        // gives null.
        if (!_sceneObjectsToLightSourcesMap.TryGetValue(sceneObjectId, out int lampId))
        {
            return null;
        }

        if (_lightSources.TryGetValue(lampId, out var lamps))
        {
            return lamps;
        }

        return null;
    }

    private bool RemoveLamp(int lampId)
    {
        // lampId is a scene object id. The light source's instances are cleared before both map
        // entries are removed, and its internal id is not reused.
        if (!_sceneObjectsToLightSourcesMap.TryGetValue(lampId, out int lightSourceId))
        {
            return false;
        }

        if (!_lightSources.TryGetValue(lightSourceId, out var instanceData))
        {
            return false;
        }

        instanceData.ClearInstances();

        _lightSources.Remove(lightSourceId);

        _sceneObjectsToLightSourcesMap.Remove(lampId);

        return true;
    }

    public void Rebuild()
    {
        // Skipped when voxels are off or a transformation is running; EndTransformation then
        // queues the rebuild.
        if (!_useVoxels || _transformationMode)
        {
            return;
        }
        RebuildVoxelGridTask();
    }


    private void RebuildVoxelGrid()
    {
        if (!_useVoxels)
        {
            return;
        }

        // Runs on the background task, so the lock keeps main-thread adds, moves and removes out
        // while bounds and indices are recomputed.
        lock (_locker)
        {
            RecalculateBounds();

            var visibleInstances = new List<LightSourceInstance>();

            int newLightSourceInstanceIndex = 0;

            foreach (var lightSource in _lightSources.Values)
            {
                foreach (var instance in lightSource.Instances.Values)
                {
                    // Instances with Visible 0 or more are kept and renumbered from 0, overwriting
                    // the Index set by BindLightSourceData. Both walk the same order, so the
                    // numbers agree unless some Visible is negative.
                    if (!(instance.Visible < 0.0f))
                    {
                        instance.Index = newLightSourceInstanceIndex++;
                        visibleInstances.Add(instance);
                    }
                }
            }

            // With no instances, the renderer receives no voxel update.
            if (visibleInstances.Count > 0)
            {
                _voxelGrid.Add(visibleInstances);
                _voxelGrid.GetPackets(out var voxelHashTablePacket,
                    out var voxelDataArrayPacket);
                 _renderer.UpdateVoxelData(voxelHashTablePacket, voxelDataArrayPacket);
            }
        }
    }

    private static EngineLightSource CreateEngineLightSource(LightSource lamp)
    {
        float[] data = GetIesData(lamp);
        // A lamp without texture data yields null, which every caller treats as skipping the lamp.
        if (Length(data) == 0)
        {
            return null;
        }

        var lampBounds = lamp.IesBounds;

        var engSrc = new EngineLightSource(
            lamp.IesPath,
            data,
            lampBounds,
            null,
            lamp.LampPerPixel,
            lamp.PrimaryDimensionId,
            lamp.PrimaryDimension);

        return engSrc;

        static int Length(float[] values) => values?.Length ?? 0;
    }

    /// <summary>
    /// A null or empty Texture becomes an empty array, so callers never see null.
    /// </summary>
    private static float[] GetIesData(LightSource lamp) =>
        lamp.Texture is { Length: > 0 }
            ? lamp.Texture
            : Array.Empty<float>();
}
