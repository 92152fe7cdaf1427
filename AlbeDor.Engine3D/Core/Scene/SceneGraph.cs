/*
 * Sorts renderable instances into buckets keyed by RenderType, with one Batch per ResourceLocator
 * in each bucket, and mirrors the instances into an optional spatial index used for culling. Two
 * catalogs map a resource locator, or an instance id, to a Location naming its bucket and batch;
 * every lookup goes through them, so AddResource must run before instances of that resource can be
 * added. Scene objects, transparent objects and lum surfaces each also get a twin "transformed"
 * batch. Between BeginTransformation and EndTransformation, adds, updates and removals move
 * instances into those twins and out of the spatial index, and EndTransformation moves them back.
 * Traversal culls and refreshes draw calls each frame, RebuildRenderFrame and
 * UpdateChangedGeometry regenerate draw calls after batches change, and SelectInstances numbers
 * selected groups and returns the center of their combined bounds.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Core.Cache;
using AlbeDor.Engine3D.Renderer.Core;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.Engine3D.SpatialIndex;
using AlbeDor.Mathematics;
using System.Collections.Generic;
using System.Numerics;
using Vector3 = System.Numerics.Vector3;

namespace AlbeDor.Engine3D.Core.Scene
{
    public class SceneGraph
    {
        /// <summary>
        /// Records which bucket (RenderType) and which batch (keyed by ResourceLocator) an entry
        /// belongs to. The same Location also finds the transformed twin, because the twin is
        /// looked up by mapping RenderType through _mapToTransformedBuckets with the same BatchId.
        /// </summary>
        private class Location
        {
            public RenderType RenderType { get; }
            public ResourceLocator BatchId { get; }

            public Location(RenderType renderType, ResourceLocator batchId)
            {
                RenderType = renderType;
                BatchId = batchId;
            }
        }

        //the distance from which the spatial index should have the highest level of detail
        private const float LastLodDistance = 100f;
        /// <summary>
        /// May be null. Every use goes through a null-conditional call or a null check, and without
        /// it Traversal does no culling.
        /// </summary>
        private readonly SceneSpatialIndex _sceneSpatialIndex;
        /// <summary>
        /// Filled only by AddResource, and only after the batch was accepted by its bucket.
        /// </summary>
        private readonly Dictionary<ResourceLocator, Location> _resourceLocatorsCatalog;
        /// <summary>
        /// One entry per instance id. TryAdd rejects a second instance with an id that is already
        /// here, whichever batch holds it.
        /// </summary>
        private readonly Dictionary<int, Location> _instancesCatalog;
        /// <summary>
        /// The set of buckets is fixed here. A render type with no bucket, such as VclObject, is
        /// silently ignored by AddResource.
        /// </summary>
        private readonly Dictionary<RenderType, Bucket> _buckets;
        /// <summary>
        /// Only these three types have transformed twins. For Errors, GetTransformedBatch returns
        /// null.
        /// </summary>
        private readonly Dictionary<RenderType, RenderType> _mapToTransformedBuckets;

        /// <summary>
        /// Ids that were moved into transformed batches during the current transformation.
        /// Traversal force-adds them to the visible set, and EndTransformation clears the list.
        /// </summary>
        private readonly List<int> _transformInstances = new();

        /// <summary>
        /// Groups of ids from the last SelectInstances call. BeginTransformation moves these into
        /// the transformed batches.
        /// </summary>
        private IEnumerable<IEnumerable<int>> _selection;
        private readonly bool _useForwardRendering;
        private bool _transformationMode;
        private bool _hasSelection;

        /// <summary>
        /// Passed unchanged to every batch's UpdateDrawCalls.
        /// </summary>
        private byte _lumHousingMode;

        public SceneGraph(SceneSpatialIndex sceneSpatialIndex, bool useForwardRendering)
        {
            _sceneSpatialIndex = sceneSpatialIndex;
            _resourceLocatorsCatalog = new Dictionary<ResourceLocator, Location>();
            _instancesCatalog = new Dictionary<int, Location>();
            _buckets = new Dictionary<RenderType, Bucket>
            {
                { RenderType.SceneObject, new Bucket(RenderType.SceneObject) },
                { RenderType.TransparentSceneObject, new Bucket(RenderType.TransparentSceneObject) },
                { RenderType.LumSurface, new Bucket(RenderType.LumSurface) },
                { RenderType.TransformedSceneObject, new Bucket(RenderType.TransformedSceneObject) },
                { RenderType.TransparentTransformed, new Bucket(RenderType.TransparentTransformed) },
                { RenderType.TransformedLumSurface, new Bucket(RenderType.TransformedLumSurface) },
                { RenderType.Errors, new Bucket(RenderType.Errors) }
            };

            _mapToTransformedBuckets = new Dictionary<RenderType, RenderType>
            {
                { RenderType.SceneObject, RenderType.TransformedSceneObject },
                { RenderType.TransparentSceneObject, RenderType.TransparentTransformed },
                { RenderType.LumSurface, RenderType.TransformedLumSurface }
            };

            _transformationMode = false;
            _useForwardRendering = useForwardRendering;
            _hasSelection = false;
        }

        public void SetLumHousingSettings(byte lumHousingMode)
        {
            _lumHousingMode = lumHousingMode;
        }

        public void BeginTransformation()
        {
            // The mode is set before the selection check, so even with nothing selected, later
            // adds, updates and removals are routed to the transformed batches.
            _transformationMode = true;

            if (_selection == null)
            {
                return;
            }

            foreach (IEnumerable<int> selectionIndex in _selection)
            {
                foreach (int instanceId in selectionIndex)
                {
                    // Ids that are no longer cataloged or no longer in their batch are skipped.
                    // Each found instance is pulled out of its batch and the spatial index and
                    // placed in the twin.
                    Location location = GetLocationByInstanceId(instanceId);

                    if (location == null)
                    {
                        continue;
                    }

                    Batch batch = GetBatch(location);

                    if (batch != null && batch.TryGetInstance(instanceId, out NewInstanceData getInstance))
                    {
                        UpdateInstanceTransformed(location, getInstance);
                    }
                }
            }
        }

        public void EndTransformation()
        {
            // For each normal/transformed type pair, instances in a twin batch are copied back
            // into the batch with the same locator and re-entered in the spatial index. The twin
            // is then emptied. Catalog entries need no change, because Location is shared by both
            // batches.
            foreach ((RenderType batchInRenderType, RenderType transformedBatchRenderType) in _mapToTransformedBuckets)
            {
                var transformedBatches = GetBucket(transformedBatchRenderType).Batches;
                var batches = GetBucket(batchInRenderType).Batches;

                foreach ((ResourceLocator resourceLocator, Batch transformedBatch) in transformedBatches)
                {
                    if (batches.TryGetValue(resourceLocator, out Batch batch))
                    {
                        foreach ((int id, NewInstanceData instanceData) in transformedBatch.Instances)
                        {
                            batch.AddInstance(instanceData);
                            AddToSpatialIndex(batch.ResourceLocator, instanceData);
                        }

                        // Clearing only after the copy keeps the instance objects reachable from
                        // the normal batch.
                        transformedBatch.Clear();
                    }
                }
            }

            _transformationMode = false;
            _transformInstances.Clear();
        }

        public void AddResource(ResourceLocator resourceLocator)
        {
            // Null locators, render types without a bucket and locators already present are all
            // ignored without error.
            if (resourceLocator == null)
            {
                return;
            }

            RenderType renderType = resourceLocator.MeshDescription.RenderType;
            Bucket bucket = GetBucket(renderType);

            if (bucket == null)
            {
                return;
            }

            if (bucket.Contains(resourceLocator))
            {
                return;
            }

            // The batch is given the bucket's current batch count, so the first batch in a bucket
            // gets 0.
            Batch batch = new Batch(renderType, resourceLocator, bucket.Batches.Count, _useForwardRendering);

            if (!bucket.AddBatch(batch))
            {
                return;
            }

            // Catalogued only once the bucket has accepted the batch, so a rejected batch leaves
            // no Location behind and instances for it are ignored.
            Location location = new Location(renderType, batch.ResourceLocator);
            _resourceLocatorsCatalog.Add(resourceLocator, location);
            AddTransformedBatch(resourceLocator, location);
        }

        public void AddInstance(ResourceLocator resourceLocator, NewInstanceData newInstance)
        {
            // Instances of a resource that was never added are dropped here.
            Location location = GetLocationByResourceLocator(resourceLocator);

            if (location == null)
            {
                return;
            }

            if (_transformationMode)
            {
                // During a transformation, new instances go straight into the twin batch and stay
                // out of the spatial index until EndTransformation.
                AddInstanceTransformed(location, newInstance);
                return;
            }

            Batch batch = GetBatch(location);

            if (batch == null)
            {
                return;
            }

            // The id is catalogued before the batch is touched, so a duplicate id is rejected
            // without changing any batch.
            if (!_instancesCatalog.TryAdd(newInstance.Id, location))
            {
                return;
            }

            batch.AddInstance(newInstance);
            AddToSpatialIndex(resourceLocator, newInstance);
        }

        public void UpdateInstance(NewInstanceData instance)
        {
            // Looked up by id, so an instance that was never added, or was removed, is ignored.
            Location location = GetLocationByInstanceId(instance.Id);

            if (location == null)
            {
                return;
            }

            if (_transformationMode)
            {
                // The first update during a transformation moves the instance into the twin. Later
                // updates only refresh it there.
                UpdateInstanceTransformed(location, instance);
                return;
            }

            Batch batch = GetBatch(location);

            if (batch == null)
            {
                return;
            }

            batch.UpdateInstance(instance);
            UpdateInSpatialIndex(batch.ResourceLocator, instance);
        }

        public NewInstanceData GetInstance(int instanceId)
        {
            Location location = GetLocationByInstanceId(instanceId);

            if (location == null)
            {
                return null;
            }

            // During a transformation, the moved copy wins. An instance not yet moved falls
            // through to its normal batch.
            if (_transformationMode)
            {
                NewInstanceData transformedInstance = GetInstanceTransformed(location, instanceId);

                if (transformedInstance != null)
                {
                    return transformedInstance;
                }
            }

            Batch batch = GetBatch(location);

            if (batch == null)
            {
                return null;
            }

            // If the id is missing from the batch, TryGetInstance's out value is returned, so
            // callers must handle null.
            batch.TryGetInstance(instanceId, out NewInstanceData instance);
            return instance;
        }

        public void UpdateInstancesVisibility(bool visible, List<int> instanceIds)
        {
            // Visibility changes are ignored entirely while transforming.
            if (_transformationMode)
            {
                return;
            }

            foreach (int instanceId in instanceIds)
            {
                Location location = GetLocationByInstanceId(instanceId);

                if (location == null)
                {
                    continue;
                }

                Batch batch = GetBatch(location);

                if (batch != null && batch.TryGetInstance(instanceId, out NewInstanceData instance))
                {
                    //instance change doesn't require a batch update, just make the shader not draw the instance
                    instance.Visible = visible;
                }
            }
        }

        public void UpdateLampInstancesColorIds(List<LightSource> lamps)
        {
            foreach (LightSource lamp in lamps)
            {
                int[] instanceIds = lamp.LumMeshInstanceIds;

                // A lamp without lum mesh instance ids is logged and skipped, and the remaining
                // lamps are still processed.
                if (instanceIds == null || instanceIds.Length == 0)
                {
                    NLog.LogManager.GetCurrentClassLogger().Error($"Missing luminary surface mesh instance ids in the lamp! Lamp ID: {lamp.Id}, Lamp name: {lamp.Name}");
                    continue;
                }

                int colorId = lamp.ColorId;

                foreach (int instanceId in instanceIds)
                {
                    Location location = GetLocationByInstanceId(instanceId);

                    if (location == null)
                    {
                        continue;
                    }

                    // While transforming, only copies already moved into the twin batch get the
                    // color. Instances still in their normal batch are left unchanged.
                    if (_transformationMode)
                    {
                        UpdateTransformedInstanceLightSourceColorIndex(location, instanceId, colorId);
                        continue;
                    }

                    Batch batch = GetBatch(location);

                    if (batch != null && batch.TryGetInstance(instanceId, out NewInstanceData instance))
                    {
                        instance.LightSourceColorIndex = colorId;
                    }
                }
            }
        }

        public void RemoveInstance(int instanceId)
        {
            Location location = GetLocationByInstanceId(instanceId);

            if (location == null)
            {
                return;
            }

            if (_transformationMode)
            {
                RemoveInstanceTransformed(location, instanceId);
                return;
            }

            Batch batch = GetBatch(location);

            if (batch == null)
            {
                return;
            }

            // The instance is taken out of the spatial index before it leaves the batch, since
            // afterwards its data could no longer be fetched to do so.
            if (batch.TryGetInstance(instanceId, out NewInstanceData newInstance))
            {
                RemoveFromSpatialIndex(newInstance);
            }

            batch.RemoveInstance(instanceId);
            _instancesCatalog.Remove(instanceId);
        }

        public void RemoveInstances(List<int> instanceIds)
        {
            foreach (int instanceId in instanceIds)
            {
                RemoveInstance(instanceId);
            }
        }

        public Vector3? SelectInstances(List<List<int>> selection)
        {
            // Clears earlier marks first, so instances not in the new selection end up unselected.
            ClearSelection();

            if (selection.Count == 0)
            {
                // An empty selection returns null and leaves _selection null and _hasSelection
                // false.
                return null;
            }

            _selection = selection;
            BoundingBox boundingBox = BoundingBox.Zero;
            // Groups are numbered from 1, because ClearSelection uses 0 for unselected. For [[5,
            // 7], [9]], ids 5 and 7 get 1 and id 9 gets 2. The number still advances for a group
            // whose ids are all unknown.
            int selectionIndex = 1;
            bool isFirst = true;

            foreach (List<int> instanceIds in selection)
            {
                foreach (int instanceId in instanceIds)
                {
                    Location location = GetLocationByInstanceId(instanceId);

                    if (location == null)
                    {
                        continue;
                    }

                    //need to select from different batches depending on whether it is a transformation mode or not
                    Batch batch = _transformationMode ? GetTransformedBatch(location) : GetBatch(location);

                    if (batch != null && batch.TryGetInstance(instanceId, out NewInstanceData instance))
                    {
                        instance.SelectionIndex = selectionIndex;
                        instance.Selected = true;

                        // The first instance found starts the box and every later one is merged
                        // into it. If no id is found, the center of BoundingBox.Zero is returned.
                        boundingBox = isFirst ? GetBoundingBox(instanceId) : BoundingBox.CombineBoundingBoxes(boundingBox, GetBoundingBox(instanceId));
                        isFirst = false;
                    }
                }

                selectionIndex++;
            }

            _hasSelection = true;
            return boundingBox.GetCenter();
        }

        /// <summary>
        /// Gives the pickable mesh's bounds under the instance transform, read from the twin batch
        /// while transforming. Unknown ids give BoundingBox.Zero.
        /// </summary>
        private BoundingBox GetBoundingBox(int instanceId)
        {
            Location location = GetLocationByInstanceId(instanceId);

            if (location == null)
            {
                return BoundingBox.Zero;
            }

            Batch batch = _transformationMode ? GetTransformedBatch(location) : GetBatch(location);

            if (!batch.TryGetInstance(instanceId, out NewInstanceData instance))
            {
                return BoundingBox.Zero;
            }

            return batch.ResourceLocator.PickableMesh.GetInclusiveBoundingBox(instance.Transform);
        }

        public void ClearSelection()
        {
            // Walks every batch, twins included, so marks made in either mode are reset.
            foreach (Batch batch in GetAllBatches())
            {
                foreach (NewInstanceData newInstance in batch.Instances.Values)
                {
                    newInstance.SelectionIndex = 0;
                    newInstance.Selected = false;
                }
            }

            _selection = null;
            _hasSelection = false;
        }

        /// <summary>
        /// Empties buckets and catalogs but leaves the spatial index, the transformation mode,
        /// _transformInstances and _selection as they were.
        /// </summary>
        public void Clear()
        {
            foreach (Bucket bucket in _buckets.Values)
            {
                bucket.Clear();
            }

            _instancesCatalog.Clear();
            _resourceLocatorsCatalog.Clear();
        }

        public void Traversal(RenderFrame renderFrame)
        {
            bool isSpatialIndexUsed = _sceneSpatialIndex != null;
            HashSet<int> visibles = null;

            if (isSpatialIndexUsed)
            {
                // visibles stays null without a spatial index, and batches are then told the index
                // is not used.
                visibles = _sceneSpatialIndex.GetVisibles(renderFrame.Frustum, renderFrame.Eye, LastLodDistance);

                //just add the entire transformed group to the visibles
                if (_transformationMode && _transformInstances.Count > 0)
                {
                    // Transformed instances were removed from the spatial index, so they are added
                    // by id here to keep them drawn.
                    foreach (int instanceId in _transformInstances)
                    {
                        visibles.Add(instanceId);
                    }
                }
            }

            foreach (Batch batch in GetAllBatches())
            {
                batch.UpdateDrawCalls(renderFrame, visibles, _lumHousingMode, isSpatialIndexUsed);
            }

            renderFrame.SetHasSelection(_hasSelection);
        }

        public void RebuildRenderFrame(RenderFrame renderFrame)
        {
            renderFrame.Clear();

            foreach (Batch batch in GetAllBatches())
            {
                // The change flag is reset on every batch, empty ones included, since the whole
                // frame is rebuilt from scratch.
                batch.ClearChangeFlag();

                if (batch.IsEmpty)
                {
                    continue;
                }

                IEnumerable<DrawCall> newDrawCalls = batch.CreateDrawCalls();
                renderFrame.AddOrUpdate(newDrawCalls);
            }
        }

        public void UpdateChangedGeometry(RenderFrame renderFrame)
        {
            foreach (Batch batch in GetAllBatches())
            {
                if (!batch.IsChanged)
                {
                    continue;
                }

                if (batch.IsEmpty)
                {
                    // A changed batch that has become empty has its draw calls dropped rather than
                    // regenerated.
                    batch.RemoveDrawCalls(renderFrame);
                    continue;
                }

                IEnumerable<DrawCall> newDrawCalls = batch.CreateDrawCalls();
                renderFrame.AddOrUpdate(newDrawCalls);

                //in order for the new mesh to appear on the screen
                batch.UpdateDrawCalls(renderFrame, null, _lumHousingMode, false);
            }
        }

        private List<Batch> GetAllBatches()
        {
            // The capacity is only a preallocation; the list grows past 70 batches if needed. Each
            // call returns a new list.
            List<Batch> batches = new(capacity: 70);

            foreach (Bucket bucket in _buckets.Values)
            {
                foreach (Batch batch in bucket.Batches.Values)
                {
                    batches.Add(batch);
                }
            }

            return batches;
        }

        private void AddTransformedBatch(ResourceLocator resourceLocator, Location location)
        {
            // Only the mapped render types get a twin. It shares the ResourceLocator, so the same
            // Location.BatchId finds it in the transformed bucket.
            if (!_mapToTransformedBuckets.TryGetValue(location.RenderType, out RenderType renderType))
            {
                return;
            }

            Bucket bucket = GetBucket(renderType);

            if (bucket == null)
            {
                return;
            }

            Batch batch = new Batch(renderType, resourceLocator, bucket.Batches.Count, _useForwardRendering);
            bucket.AddBatch(batch);
        }

        private Batch GetBatch(Location location)
        {
            // Null when the bucket or batch is missing, which callers check.
            return GetBucket(location.RenderType)?.GetBatch(location.BatchId);
        }

        private Batch GetTransformedBatch(Location location)
        {
            if (!_mapToTransformedBuckets.TryGetValue(location.RenderType, out RenderType renderType))
            {
                return null;
            }

            return GetBucket(renderType)?.GetBatch(location.BatchId);
        }

        /// <summary>
        /// Moves the instance from the batch to the transformed batch
        /// </summary>
        private void AddInstanceTransformed(Location location, NewInstanceData newInstance)
        {
            // A missing normal batch or twin ends the call with nothing changed.
            Batch sourceBatch = GetBatch(location);

            if (sourceBatch == null)
            {
                return;
            }

            Batch targetBatch = GetTransformedBatch(location);

            if (targetBatch == null)
            {
                return;
            }

            // An instance already in the normal batch is first taken out of that batch, the
            // spatial index and the catalog, and then re-catalogued with the same Location just
            // below.
            if (sourceBatch.Contains(newInstance.Id))
            {
                RemoveFromSpatialIndex(newInstance);
                sourceBatch.RemoveInstance(newInstance.Id);
                _instancesCatalog.Remove(newInstance.Id);
            }

            // Another instance already cataloged under this id blocks the add, as in AddInstance.
            if (!_instancesCatalog.TryAdd(newInstance.Id, location))
            {
                return;
            }

            if (targetBatch.Contains(newInstance.Id))
            {
                return;
            }

            // Tracked for Traversal only once it has actually been added. It is not put into the
            // spatial index.
            targetBatch.AddInstance(newInstance);
            _transformInstances.Add(newInstance.Id);
        }

        private void AddToSpatialIndex(ResourceLocator resourceLocator, NewInstanceData instance)
        {
            PickableMesh pickableMesh = resourceLocator.PickableMesh;
            // Does nothing without a spatial index.
            _sceneSpatialIndex?.Add(pickableMesh, instance);
        }

        /// <summary>
        /// Moves the instance from the batch to the transformed batch
        /// </summary>
        private void UpdateInstanceTransformed(Location location, NewInstanceData instance)
        {
            // Leaves the catalog alone, since the shared Location already finds the twin.
            Batch sourceBatch = GetBatch(location);

            if (sourceBatch == null)
            {
                return;
            }

            Batch targetBatch = GetTransformedBatch(location);

            if (targetBatch == null)
            {
                return;
            }

            if (sourceBatch.Contains(instance.Id))
            {
                RemoveFromSpatialIndex(instance);
                sourceBatch.RemoveInstance(instance.Id);
                // The id is recorded only when it leaves the source batch, which happens at most
                // once, so repeated updates do not add duplicates.
                _transformInstances.Add(instance.Id);
            }

            if (!targetBatch.Contains(instance.Id))
            {
                targetBatch.AddInstance(instance);
            }

            // Runs even right after AddInstance, so the incoming data is written to the twin in
            // both cases.
            targetBatch.UpdateInstance(instance);
        }

        private NewInstanceData GetInstanceTransformed(Location location, int instanceId)
        {
            Batch transformedBatch = GetTransformedBatch(location);

            // Null when the instance has not been moved, which makes GetInstance fall back to the
            // normal batch.
            if (GetBatch(location) == null || transformedBatch == null)
            {
                return null;
            }

            transformedBatch.TryGetInstance(instanceId, out NewInstanceData instance);
            return instance;
        }

        private void UpdateInSpatialIndex(ResourceLocator resourceLocator, NewInstanceData instance)
        {
            PickableMesh pickableMesh = resourceLocator.PickableMesh;
            // Does nothing without a spatial index.
            _sceneSpatialIndex?.Update(pickableMesh, instance);
        }

        private void UpdateTransformedInstanceLightSourceColorIndex(Location location, int instanceId, int colorId)
        {
            if (GetTransformedBatch(location).TryGetInstance(instanceId, out NewInstanceData instance))
            {
                instance.LightSourceColorIndex = colorId;
            }
        }

        /// <summary>
        /// Covers an instance in either batch: a copy left in the normal batch and a moved copy are
        /// both removed, together with the catalog entry and the tracking id.
        /// </summary>
        private void RemoveInstanceTransformed(Location location, int instanceId)
        {
            Batch sourceBatch = GetBatch(location);

            if (sourceBatch == null)
            {
                return;
            }

            Batch targetBatch = GetTransformedBatch(location);

            if (targetBatch == null)
            {
                return;
            }

            if (sourceBatch.TryGetInstance(instanceId, out NewInstanceData instanceFromBatch))
            {
                RemoveFromSpatialIndex(instanceFromBatch);
                sourceBatch.RemoveInstance(instanceId);
                _instancesCatalog.Remove(instanceId);
            }

            if (!targetBatch.TryGetInstance(instanceId, out NewInstanceData transformedInstance))
            {
                return;
            }

            RemoveFromSpatialIndex(transformedInstance);

            targetBatch.RemoveInstance(instanceId);
            _instancesCatalog.Remove(instanceId);
            _transformInstances.Remove(instanceId);
        }

        private void RemoveFromSpatialIndex(NewInstanceData instance)
        {
            _sceneSpatialIndex?.Delete(instance);
        }

        private Location GetLocationByResourceLocator(ResourceLocator resourceLocator)
        {
            // Null for a resource that was never added or was dropped by Clear.
            if (_resourceLocatorsCatalog.TryGetValue(resourceLocator, out Location objects))
            {
                return objects;
            }

            return null;
        }

        private Location GetLocationByInstanceId(int instanceId)
        {
            // Null for an unknown or removed id, which every public method treats as "ignore".
            if (_instancesCatalog.TryGetValue(instanceId, out Location resourceLocator))
            {
                return resourceLocator;
            }

            return null;
        }

        private Bucket GetBucket(RenderType bucketId)
        {
            if (_buckets.TryGetValue(bucketId, out Bucket bucket))
            {
                return bucket;
            }

            return null;
        }
    }
}
