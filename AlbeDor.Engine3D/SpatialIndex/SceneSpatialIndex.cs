/*
 * Scene-wide pick and visibility index. Each mesh instance gets a world box from its mesh and
 * transform, stored both in a SceneOctree by id and in a catalog with the mesh and instance data.
 * Queries take candidate ids from the octree, then run the mesh's own intersection test with the
 * instance transform. A ReaderWriterLockSlim lets queries run together while Add, Update, Delete
 * and Clear are exclusive. Scene bounds are not changed by edits, only by RecalculateSceneBounds.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Engine3D.Renderer.Resources;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex;

public class SceneSpatialIndex
{
    public static readonly System.Numerics.Vector3 DefaultSceneMinimum = new(-500, -500, -500);
    public static readonly System.Numerics.Vector3 DefaultSceneMaximum = new(500, 500, 500);

    /// <summary>
    /// A cube 1000 units wide centred on the origin, used while no instances are cataloged.
    /// </summary>
    public static readonly BoundingBox DefaultSceneBounds = new(DefaultSceneMinimum, DefaultSceneMaximum);

    private const float MaximumSceneSize = 10000;
    private const float WorkSceneSize = 100;
    private const float DefaultSceneSize = 1000;

    private readonly SceneOctree _sceneOctree;
    private readonly Dictionary<int, PickableItemInstance> _catalog;
    private BoundingBox _sceneBounds;
    private readonly ReaderWriterLockSlim _lock = new();


    public SceneSpatialIndex()
    {
        var octreeBoundingBox = CalculateOctreeBoundingBox(MaximumSceneSize, WorkSceneSize);
        _sceneOctree = new SceneOctree(octreeBoundingBox, OctreeParams.Default);
        _catalog = [];
        _sceneBounds = DefaultSceneBounds;
    }

    public BoundingBox GetSceneBounds()
    {
        return _sceneBounds;
    }

    public void Add(PickableMesh item, NewInstanceData instance)
    {
        _lock.EnterWriteLock();
        try
        {
            var boundingBox = item.GetInclusiveBoundingBox(instance.Transform);
            var pickableItem = new PickableItemInstance(item, instance, boundingBox);
            _sceneOctree.Add(new OctreeItem(instance.Id, boundingBox));
            // Dictionary.Add throws on an id that is already present, so replacing an instance
            // goes through Update.
            _catalog.Add(instance.Id, pickableItem);
        }
        finally
        {
            _lock.ExitWriteLock();
        }
    }

    public void Update(PickableMesh item, NewInstanceData instance)
    {
        _lock.EnterWriteLock();
        try
        {
            // Both removals do nothing for an unknown id, so Update also works as a first insert.
            _sceneOctree.Delete(instance.Id);
            _catalog.Remove(instance.Id);
            BoundingBox boundingBox = item.GetInclusiveBoundingBox(instance.Transform);
            var pickableItem = new PickableItemInstance(item, instance, boundingBox);
            _sceneOctree.Add(new OctreeItem(instance.Id, boundingBox));
            _catalog.Add(instance.Id, pickableItem);
        }
        finally
        {
            _lock.ExitWriteLock();
        }
    }

    public void Delete(NewInstanceData instance)
    {
        _lock.EnterWriteLock();
        try
        {
            _sceneOctree.Delete(instance.Id);
            _catalog.Remove(instance.Id);
        }
        finally
        {
            _lock.ExitWriteLock();
        }
    }

    public void Clear()
    {
        _lock.EnterWriteLock();
        try
        {
            _catalog.Clear();
            _sceneOctree.Clear();
        }
        finally
        {
            _lock.ExitWriteLock();
        }
    }

    public void Find(Ray ray, List<HitInfo> hits)
    {
        // hits is cleared before the lock is taken, so it ends empty when nothing is hit.
        hits.Clear();
        _lock.EnterReadLock();
        try
        {
            var foundIds = _sceneOctree.Find(ray);
            for (int i = 0; i < foundIds.Count; i++)
            {
                var id = foundIds[i];
                // Ids missing from the catalog are skipped. A candidate becomes a hit only if the
                // mesh test with the instance transform succeeds, not from the box test alone.
                if (_catalog.TryGetValue(id, out var sceneItemInstance) && sceneItemInstance.Item.Intersects(ray, sceneItemInstance.Instance.Transform)) 
                {
                    var hit = new HitInfo(sceneItemInstance, 0);
                    hits.Add(hit);
                }
            }
        }
        finally
        {
            _lock.ExitReadLock();
        }
    }

    public List<PickableItemInstance> Find(Frustum boundingFrustum)
    {
        var result = new List<PickableItemInstance>();
        _lock.EnterReadLock();
        try
        {
            var foundIds = _sceneOctree.Find(boundingFrustum);
            for (int j = 0; j < foundIds.Count; j++)
            {
                var id = foundIds[j];
                if (_catalog.TryGetValue(id, out var sceneItemInstance) && sceneItemInstance.Item.Intersects(boundingFrustum, ref sceneItemInstance.Instance.Transform))  
                {
                    result.Add(sceneItemInstance);
                }
            }
        }
        finally
        {
            _lock.ExitReadLock();
        }

        return result;
    }

    public HashSet<int> GetVisibles(Frustum boundingFrustum, System.Numerics.Vector3 eye, float lastLodDistance)
    {
        // Protected only by SceneOctree's own lock, not by _lock.
        return _sceneOctree.GetVisibles(boundingFrustum, eye, lastLodDistance);
    }

    #region Границы сцены

    public void RecalculateSceneBounds()
    {
        if (_catalog.Count == 0)
        {
            _sceneBounds = DefaultSceneBounds;
            return;
        }

        bool first = true;
        // Only visible instances count. If none is visible, the bounds stay BoundingBox.Zero.
        _sceneBounds = BoundingBox.Zero;
        _lock.EnterReadLock();
        try
        {
            foreach (var value in _catalog.Values)
            {
                if (!value.Instance.Visible)
                {
                    continue;
                }

                // The first visible box is taken as is rather than combined with the Zero start
                // value, which would add that zero box to the union.
                _sceneBounds = first
                    ? value.Bounds
                    : BoundingBox.CombineBoundingBoxes(_sceneBounds, value.Bounds);
                first = false;
            }
        }
        finally
        {
            _lock.ExitReadLock();
        }
    }

    // делаем так, чтобы границы октодерева по размерам совпадали со сценой
    // и никогда не кончались.
    private static BoundingBox CalculateOctreeBoundingBox(float maxSize, float workSize)
    {
        var maxHalfSize = maxSize / 2;

        var actualSize = maxSize;
        // Halves the size until it is at most workSize: 10000 becomes 5000, 2500, 1250, 625,
        // 312.5, 156.25, then 78.125. The box keeps the full maxSize width but is shifted by that
        // amount, giving -4921.875 to 5078.125 on each axis.
        for (; actualSize > workSize; actualSize /= 2)
        {
        }

        var minimum = new System.Numerics.Vector3(-maxHalfSize + actualSize);
        var maximum = new System.Numerics.Vector3(maxHalfSize + actualSize);
        return new BoundingBox(minimum, maximum);
    }

    #endregion

    public BoundingBox GetIlluminableBoundingBox()
    {
        var noMesh = false;
        var first = true;
        var result = BoundingBox.Zero;
        _lock.EnterReadLock();
        try
        {
            foreach (var value in _catalog.Values)
            {
                if (!value.Instance.Visible)
                {
                    continue;
                }

                if (value.Instance.Illuminable)
                {
                    // noMesh becomes true once any visible illuminable instance is found. Without
                    // one, the result is BoundingBox.Zero.
                    noMesh = true;
                    result = first ? value.Bounds : BoundingBox.CombineBoundingBoxes(result, value.Bounds);
                    first = false;
                }
            }
        }
        finally
        {
            _lock.ExitReadLock();
        }

        return noMesh ? result : BoundingBox.Zero;
    }

    public (int instances, int triangles) GetStatistic()
    {
        var instances = 0;
        var triangles = 0;
        _lock.EnterReadLock();
        try
        {
            instances = _catalog.Count;
            foreach (var value in _catalog.Values)
            {
                // A mesh shared by several instances is counted once per instance.
                triangles += value.Item.TrianglesCount;
            }
        }
        finally
        {
            _lock.ExitReadLock();
        }

        return (instances, triangles);
    }
}
