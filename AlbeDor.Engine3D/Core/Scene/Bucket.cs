/*
 * Holds the batches of one RenderType keyed by their ResourceLocator, so each locator maps to at
 * most one batch. AddBatch throws for a batch of another RenderType. For a repeated locator it
 * keeps the existing batch and returns false.
 */
using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Core.Cache;

namespace AlbeDor.Engine3D.Core.Scene;

/// <summary>
/// Содержит пакеты одинаковых геометрически объектов
/// key - ResourceLocator
/// value - Batch
/// Вспомогательный класс для BucketArray
/// </summary>
public class Bucket
{
    private readonly RenderType _renderType;
    public readonly Dictionary<ResourceLocator, Batch> Batches = new();
   
    public Bucket(RenderType renderType)
    {
        _renderType = renderType;
    }
    
    public bool Contains(ResourceLocator resourceLocator)
    {
        return Batches.ContainsKey(resourceLocator);
    }
    
    public Batch? GetBatch(ResourceLocator resourceLocator)
    {
        return Batches.TryGetValue(resourceLocator, out var batch) 
            ? batch 
            : null;
    }
    
    public bool AddBatch(Batch newBatch)
    {
        if (newBatch.RenderType != _renderType)
            throw new ArgumentException($"Added batch has different RenderType");
        return Batches.TryAdd(newBatch.ResourceLocator, newBatch);
    }
    
    public void Clear()
    {
        // Each batch is cleared first, which raises its change flag, before the bucket drops them
        // all.
        foreach (var batch in Batches.Values)
            batch.Clear();
        Batches.Clear();
    }
}
