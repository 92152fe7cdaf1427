/*
 * Keeps a dynamic OctreeNode tree of item ids and boxes behind one lock. A catalog maps each id to
 * the item's box and the node holding it. Delete uses the catalog to reach that node directly, and
 * the ray query re-tests each candidate against its own stored box. Update is a Delete followed by
 * an Add, each taking the lock separately.
 */
using System.Numerics;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex;

/// <summary>Октодерево для активного сегмента модели.</summary>
internal class SceneOctree
{
    private readonly OctreeNode _root;
    private readonly object _locker;
    private readonly OctreeParams _octreeParams;

    //key: { элемент октодерева, листовой узел }
    private readonly Dictionary<int, (BoundingBox, OctreeNode)> _catalog = [];

    private SceneOctree(Vector3 leftBottomNear, Vector3 rightTopFar, OctreeParams octreeParams)
    {
        _octreeParams = octreeParams;
        _locker = new object();
        _root = new OctreeNode(leftBottomNear, rightTopFar);
    }

    public SceneOctree(BoundingBox boundingBox, OctreeParams octreeParams)
        : this(boundingBox.Minimum, boundingBox.Maximum, octreeParams)
    {
    }


    public void Add(OctreeItem octreeItem)
    {
        lock (_locker)
        {
            // An id that is already present is ignored, so a changed box must go through Update.
            if (_catalog.ContainsKey(octreeItem.Id))
            {
                return;
            }

            OctreeNode? placedNode = _root.Add(octreeItem, _octreeParams); //октодерево модели   
            // If the root returns no node, the item is not cataloged, and later Delete calls or
            // box lookups treat it as absent.
            if (placedNode != null)
            {
                // ReSharper disable once DuplicatedAtomicOperation
                _catalog.Add(octreeItem.Id, (octreeItem.Box, placedNode));
            }
        }
    }

    public void Delete(int itemId)
    {
        lock (_locker)
        {
            if (!_catalog.TryGetValue(itemId, out var data))
            {
                return;
            }

            data.Item2.Delete(itemId);
            _catalog.Remove(itemId);
        }
    }

    public void Update(OctreeItem octreeItem)
    {
        Delete(octreeItem.Id);
        Add(octreeItem);
    }

    public void Clear()
    {
        lock (_locker)
        {
            _catalog.Clear();
            _root.Clear();
        }
    }

    public List<int> Find(Ray ray)
    {
        var foundId = new List<int>();
        lock (_locker)
        {
            // The octree yields candidates by node boxes, and each item's own box is then tested
            // against the ray.
            var collectItems = _root.Find(in ray);
            foreach (var id in collectItems)
            {
                var box = GetBoundingBox(id);
                if (Collision.RayIntersectsBox(ref ray, ref box)) 
                {
                    foundId.Add(id);
                }
            }
        }
        return foundId;
    }

    public List<int> Find(Frustum boundingFrustum)
    {
        lock (_locker)
        {
            return _root.Find(in boundingFrustum);
        }
    }

    public HashSet<int> GetVisibles(Frustum boundingFrustum, Vector3 eye, float lastLodDistance)
    {
        lock (_locker)
        {
            // GetBoundingBox serves as the box lookup and runs while the lock is held.
            return _root.GetVisibles(in boundingFrustum, GetBoundingBox);
        }
    }


    private BoundingBox GetBoundingBox(int id)
    {
        // Callers hold _locker. An unknown id yields a default box.
        if (!_catalog.TryGetValue(id, out var data))
        {
            return default;
        }

        return data.Item1;
    }
}
