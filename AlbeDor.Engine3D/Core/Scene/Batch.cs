/*
 * Groups the instances that share one ResourceLocator under a single RenderType and turns them
 * into renderer draw calls. Instances are added, replaced and removed under a lock, and each such
 * change raises IsChanged until ClearChangeFlag lowers it. CreateDrawCalls builds a shaded draw
 * call and a wireframe draw call for the locator's first non-null LOD and records their ids.
 * RemoveDrawCalls and UpdateDrawCalls then look those ids up in a RenderFrame. Each frame,
 * UpdateDrawCalls refills the calls with the visible instances that pass the observable,
 * housing-mode and screen-size filters.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Engine3D.Core.Cache;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Renderer.Core;
using AlbeDor.Engine3D.Renderer.Resources;

namespace AlbeDor.Engine3D.Core.Scene;

public class Batch
{
    private readonly object _locker = new();
    /// <summary>
    /// Maps each draw call id from the last CreateDrawCalls to the LOD it draws; its keys are the
    /// ids that RemoveDrawCalls and UpdateDrawCalls fetch from the frame.
    /// </summary>
    private readonly Dictionary<int, DxLod> _drawCallsLodsMap = new();
    /// <summary>
    /// Maps the same draw call ids to the LOD slot they were built for; UpdateDrawCalls only feeds
    /// calls whose slot is 0.
    /// </summary>
    private readonly Dictionary<int, int> _lodsIndexMap = new();
    private readonly bool _useForwardRendering;
    public readonly bool IsTransformed;
    
    public Batch(RenderType renderType, ResourceLocator resourceLocator, 
        int id,
        bool useForwardRendering)
    {
        Id = id;
        RenderType = renderType;
        ResourceLocator = resourceLocator;
        Instances = new Dictionary<int, NewInstanceData>();
        IsTransformed = renderType == RenderType.Lines ||
                                       renderType == RenderType.Markers ||
                                       renderType == RenderType.TransparentSceneObject;
        _useForwardRendering = useForwardRendering;
    }
    
    public RenderType RenderType { get; }
    /// <summary>
    /// Shifted into draw call ids from bit 8 upward, next to the RenderType and the LOD slot.
    /// </summary>
    private int Id { get; }
    public ResourceLocator ResourceLocator { get; }
    public Dictionary<int, NewInstanceData> Instances { get; }
    /// <summary>
    /// Raised by add, update, remove and clear. While it is raised, UpdateDrawCalls ignores the
    /// observable set and submits every visible instance.
    /// </summary>
    public bool IsChanged { get; private set; }
    
    public bool Contains(int instanceId)
    {
        return Instances.ContainsKey(instanceId);
    }
    
    /// <summary>
    /// Walks this batch's keys rather than the given set, so the cost grows with the batch's
    /// instance count.
    /// </summary>
    public bool ContainsAny(HashSet<int> instanceIds)
    {
        foreach (var instanceId in Instances.Keys)
            if (instanceIds.Contains(instanceId))
                return true;
        return false;
    }
    
    public void AddInstance(NewInstanceData newInstance)
    {
        ArgumentNullException.ThrowIfNull(newInstance);
        
        lock (_locker)
        {
            // A duplicate id keeps the stored instance and returns before IsChanged is raised.
            if (!Instances.TryAdd(newInstance.Id, newInstance))
                return;
        }
        IsChanged = true;
    }
    
    public void UpdateInstance(NewInstanceData newInstance)
    {
        ArgumentNullException.ThrowIfNull(newInstance);
        
        lock (_locker)
        {
            // An unknown id is ignored without raising IsChanged. A known id's replacement
            // inherits the stored light color and selection indices, so callers need not carry
            // them.
            if (!Instances.TryGetValue(newInstance.Id, out var instanceData))
                return;
            newInstance.LightSourceColorIndex = instanceData.LightSourceColorIndex;
            newInstance.SelectionIndex = instanceData.SelectionIndex;
            Instances[newInstance.Id] = newInstance;
        }
        IsChanged = true;
    }
    
    public void RemoveInstance(int instanceId)
    {
        lock (_locker)
        {
            // Raises IsChanged even when the id was not present.
            Instances.Remove(instanceId);
        }
        IsChanged = true;
    }
    
    public void ClearChangeFlag()
    {
        IsChanged = false;
    }
    
    public bool TryGetInstance(int instanceId, out NewInstanceData? newInstanceData)
    {
        lock(_locker)
        {
            return Instances.TryGetValue(instanceId, out newInstanceData);
        }
    }
    
    public void Clear()
    {
        lock (_locker)
        {
            Instances.Clear();
            IsChanged = true;
        }
    }

    public bool IsEmpty => Instances.Count == 0;

    public IEnumerable<DrawCall> CreateDrawCalls()
    {
        _drawCallsLodsMap.Clear();
        _lodsIndexMap.Clear();
        var drawCallMap = new Dictionary<int, DrawCall>();
        var lodsCount = 1; // пока используем одну lod
        for (var i = 0; i < lodsCount; ++i)
        {
            // Nothing is built when the slot has no LOD or the locator has no material, which
            // leaves both id maps empty.
            var lod = ResourceLocator.Lods.GetFirstNotNullLod(i);
            if (lod is not null && ResourceLocator.Material is not null)
            {
                var meshDescription = ResourceLocator.MeshDescription;
                var lumSurfaceSubType = meshDescription.LumSurfaceSubType;
                // An opacity texture turns an opaque SceneObject mesh into TransparentSceneObject
                // only for shader selection; the draw call id still uses the batch's own
                // RenderType.
                if (ResourceLocator.Material.OpacityTexture is not null &&
                    meshDescription.RenderType == RenderType.SceneObject)
                    meshDescription = new LCMeshDescription(RenderType.TransparentSceneObject, lumSurfaceSubType);
                var shaderId = ShaderSelector.GetShaderId(meshDescription, RenderType, _useForwardRendering);
                // Packs the RenderType into bits 24 and up, the batch Id from bit 8 and the LOD
                // slot into the low byte. For example, RenderType value 2, Id 5 and slot 0 give
                // 2·16777216 + 5·256 + 0 = 33555712.
                var drawCallId = ((int)RenderType << 24) + (Id << 8) + i;
                // CreateDrawCall returns null for a batch with no instances, so an empty batch
                // yields no calls.
                var drawCall = CreateDrawCall(ResourceLocator, lod, shaderId, drawCallId);
                if (drawCall != null)
                {
                    _drawCallsLodsMap.Add(drawCall.Id, lod);
                    _lodsIndexMap.Add(drawCall.Id, i);
                    drawCallMap.Add(drawCall.Id, drawCall);
                }
                // The wireframe call for the same LOD uses the negated id, -33555712 in that
                // example, which keeps it on a separate key from the shaded call.
                var stencilDrawCallId = -drawCallId;
                var drawCall2 = CreateDrawCall(ResourceLocator, lod, ShaderId.ObjectWireframe, stencilDrawCallId);
                if (drawCall2 != null)
                {
                    _drawCallsLodsMap.Add(drawCall2.Id, lod);
                    _lodsIndexMap.Add(drawCall2.Id, i);
                    drawCallMap.Add(drawCall2.Id, drawCall2);
                }
            }
        }
        return drawCallMap.Values;
    }
    
    public void RemoveDrawCalls(RenderFrame renderFrame)
    {
        // Removes the ids recorded by the last CreateDrawCalls; a later CreateDrawCalls replaces
        // that set.
        renderFrame.Remove(_drawCallsLodsMap.Keys);
    }
    
    public void UpdateDrawCalls(RenderFrame renderFrame, HashSet<int>? observables, byte lumHousingMode, bool frustumClip)
    {
        ArgumentNullException.ThrowIfNull(renderFrame);
        // There is nothing to fill when no calls were built, the batch is empty, or the frame
        // holds none of this batch's ids.
        if (_drawCallsLodsMap.Count == 0)
            return;
        if (Instances.Count == 0)
            return;
        var drawCalls = renderFrame.GetDrawCalls(_drawCallsLodsMap.Keys);
        if (drawCalls.Count == 0)
            return;
        lock (_locker)
        {
            foreach (var drawCall in drawCalls.Values)
                drawCall.Begin(Instances.Count);
            foreach (var instance in Instances.Values)
            {
                if (!instance.Visible) continue;
                // The observable set only filters when frustum clipping is on and the batch is
                // unchanged; after any change, every visible instance is submitted.
                if (observables != null && frustumClip && 
                    !IsChanged && !observables.Contains(instance.Id))
                    continue;
                // Housing mode applies to unselected LumSurface instances. Mode 1 hides all of
                // them. Any other positive mode hides those whose box centre is more than 50 units
                // from the eye, or whose screen footprint is under 10 pixels in both directions.
                if (lumHousingMode > 0 && !instance.Selected && RenderType == RenderType.LumSurface)
                {
                    if (lumHousingMode == 1)
                        continue;
                    if (Vector3.Distance(instance.BoundingBox.GetCenter(), renderFrame.Eye) > 50)
                        continue;
                    // The extents start at opposite corners of normalized device space, (-1,-1)
                    // and (1,1), and the projected box corners widen them from there.
                    var upperRight = -Vector2.One;
                    var bottomLeft = Vector2.One;
                    var boundsVertices = instance.BoundingBox.GetVertices();
                    foreach (var vertex in boundsVertices)
                    {
                        var projVertex = Vector4.Transform(vertex, renderFrame.ViewProj);
                        // Dividing by W takes the clip-space point to normalized device
                        // coordinates.
                        projVertex /= projVertex.W;
                        upperRight.X = MathF.Max(upperRight.X, projVertex.X);
                        upperRight.Y = MathF.Max(upperRight.Y, projVertex.Y);
                        bottomLeft.X = MathF.Min(bottomLeft.X, projVertex.X);
                        bottomLeft.Y = MathF.Min(bottomLeft.Y, projVertex.Y);
                    }
                    // An NDC span times half the viewport size gives pixels: a span of 0.02 on a
                    // 1920-pixel-wide viewport is 0.02 × 1920 / 2 = 19.2 pixels.
                    var boundsWidth = MathF.Abs(upperRight.X - bottomLeft.X) * renderFrame.ViewportSize.X / 2;
                    var boundsHeight = MathF.Abs(upperRight.Y - bottomLeft.Y) * renderFrame.ViewportSize.Y / 2;
                    if (boundsWidth < 10 && boundsHeight < 10)
                        continue;
                }
                // Only calls recorded for LOD slot 0 receive the instance; with one slot built,
                // that means both the shaded call and the wireframe call.
                var lodIndex = 0;
                foreach (var drawCallId in _drawCallsLodsMap.Keys)
                {
                    if (_lodsIndexMap.TryGetValue(drawCallId, out var value) && value == lodIndex)
                        drawCalls[drawCallId].Add(instance);
                }
            }
        }
        // Update runs after the lock is released, once every call holds its instances.
        foreach (var drawCall in drawCalls.Values)
            drawCall.Update();
    }
    
    /// <summary>
    /// Sizes the call to the instance count at creation time, and returns null when there is no
    /// material or no instance.
    /// </summary>
    private DrawCall? CreateDrawCall(ResourceLocator resourceLocator, DxLod lod, ShaderId shaderId, int id)
    {
        var material = resourceLocator.Material;
        if (material is null)
            return null;
        var capacity = Instances.Count;
        if (capacity == 0)
            return null;
        return new DrawCall(lod, material, capacity, shaderId, id);
    }
}
