/*
 * Defines a loose octree over item bounding boxes. Each item id is stored in the deepest node
 * whose cell still wholly contains the item's box, so an item that straddles a split plane stays
 * in a higher node. Nodes hold sorted id lists and a parent link, and emptied branches unlink
 * themselves upward. Ray, frustum and box queries collect ids from every node whose cell they
 * reach, so results are candidates by cell rather than exact item hits. BuildNodeList flattens the
 * tree into an indexed list for packing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex
{
    /// <summary>
    /// Id is what the tree stores and returns; Box is used only while choosing the node to insert
    /// into.
    /// </summary>
    public struct OctreeItem
    {
        public readonly int Id;
        public BoundingBox Box;

        public OctreeItem(int id, BoundingBox box)
        {
            Id = id;
            Box = box;
        }
    }

    partial class OctreeNode
    {
        const int OctantsCount = 8;

        /// <summary>
        /// Null for the root; used to report an emptied child back up the tree.
        /// </summary>
        OctreeNode _parent;
        /// <summary>
        /// Indexed by octant number; a null slot means no child has been created in that octant
        /// yet.
        /// </summary>
        OctreeNode[] _children = new OctreeNode[OctantsCount];

        BoundingBox _cell;

        /// <summary>
        /// Kept sorted in ascending order so that Delete can use BinarySearch.
        /// </summary>
        List<int> _items = new List<int>();

        /// <summary>
        /// The eight octant boxes of _cell, computed once so insertion does not recompute them for
        /// each item.
        /// </summary>
        readonly BoundingBox[] _childCells;

        public OctreeNode(Vector3 leftBottomNear, Vector3 rightTopFar)
        {
            _cell = new BoundingBox(leftBottomNear, rightTopFar);
            _childCells = OctreeSplit.GetBoxes(ref _cell);
        }

        /// <summary>
        /// Builds an axis-aligned cube of edge length size centred on center.
        /// </summary>
        public OctreeNode(Vector3 center, float size)
            : this(new Vector3(center.X - size / 2, center.Y - size / 2, center.Z - size / 2), new Vector3(center.X + size / 2, center.Y + size / 2, center.Z + size / 2))
        {
        }

        public OctreeNode(BoundingBox boundingBox)
            : this(boundingBox.Minimum, boundingBox.Maximum)
        {
        }

        #region CRUD

        /// <summary>
        /// Returns the node that received the id, which is the node to call Delete on later.
        /// </summary>
        public OctreeNode Add(OctreeItem octreeItem, OctreeParams octreeParams)
        {
            var boundingBox = octreeItem.Box;
            return RecursiveAdd(octreeItem.Id, in boundingBox, in octreeParams, 0);
        }

        OctreeNode RecursiveAdd(int itemId, in BoundingBox boundingBox, in OctreeParams octreeParams, int currentDepth)
        {
            // size.Length() is the cell's diagonal, so subdivision stops once the diagonal is no
            // longer above MinimumCellSize or the depth limit is reached.
            var size = _cell.Maximum - _cell.Minimum;

            if (size.Length() > octreeParams.MinimumCellSize
                && currentDepth < octreeParams.MaximumRecursionDepth)
            {
                int bigOctant = -1;
                // The first octant that fully contains the box wins. Example: in a cell from 0 to
                // 10 on each axis, a box from 1 to 2 fits octant 0 (0 to 5) and descends, while a
                // box from 4 to 6 crosses the midplane at 5 and stays here.
                for (int i = 0; i < OctantsCount; i++)
                {
                    if (_childCells[i].Contains(boundingBox))
                    {
                        bigOctant = i;
                        break;
                    }
                }
                if (bigOctant >= 0)
                {
                    _children ??= new OctreeNode[OctantsCount];
                    // Children are created lazily and only in the octant that is needed, so sparse
                    // regions use no nodes.
                    _children[bigOctant] ??= new OctreeNode(_childCells[bigOctant]) { _parent = this };
                    return _children[bigOctant].RecursiveAdd(itemId, in boundingBox, in octreeParams, currentDepth + 1);
                }
            }

            _items ??= new List<int>();

            // A missing id gives a negative complement that ~ turns into the insertion point. An
            // id already present is inserted again beside the existing copy, so duplicates are
            // kept.
            var index = _items.BinarySearch(itemId);
            if (index < 0) index = ~index;
            _items.Insert(index, itemId);

            return this;
        }

        /// <summary>
        /// Searches only this node's own list, so it must be called on the node that Add returned
        /// for this id.
        /// </summary>
        public void Delete(int itemId)
        {
            var index = _items.BinarySearch(itemId);
            if (index >= 0)
            {
                _items.RemoveAt(index);
                // A node left with no items and no children asks its parent to drop it, and that
                // can cascade up toward the root.
                if (_items.Count == 0 && IsChildrenEmpty())
                {
                    _parent?.IamEmpty(this);
                }
            }
        }

        public void Clear()
        {
            // Replaces the child array, so the whole subtree is detached at once; only this node's
            // own id list is cleared.
            _children = new OctreeNode[OctantsCount];
            _items.Clear();
        }

        /// <summary>
        /// Nulls the slot that holds this child, then repeats the emptiness check one level up.
        /// </summary>
        void IamEmpty(OctreeNode child)
        {
            for (int i = 0; i < OctantsCount; i++)
            {
                if (child == _children![i])
                {
                    _children[i] = null;
                }
            }
            if (IsChildrenEmpty() && _items.Count == 0)
            {
                _parent?.IamEmpty(this);
            }
        }

        bool IsChildrenEmpty()
        {
            for (int i = 0; i < OctantsCount; i++)
            {
                if (_children?[i] != null)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion CRUD

        /// <summary>
        /// Gathers every id in this node and all nodes below it, with parents before their
        /// children.
        /// </summary>
        IEnumerable<int> GetAllItemIds()
        {
            var ids = new List<int>();
            RecursiveGetAllItemIds(ref ids);
            return ids;
        }

        void RecursiveGetAllItemIds(ref List<int> ids)
        {
            if (_items.Count > 0)
            {
                ids.AddRange(_items);
            }
            foreach (var child in _children!)
            {
                child?.RecursiveGetAllItemIds(ref ids);
            }
        }

        #region Find

        public List<int> Find(in Ray ray)
        {
            var result = new List<int>();
            RecursiveFind(in ray, ref result);
            return result;
        }

        /// <summary>
        /// Prunes whole subtrees whose cell the ray misses. Ids stored at a node are added whenever
        /// its cell is hit, because they may reach into any of its children.
        /// </summary>
        void RecursiveFind(in Ray ray, ref List<int> ids)
        {
            if (!Collision.RayIntersectsBox(in ray, in _cell))
            {
                return;
            }
            ids.AddRange(_items);
            foreach (var child in _children!)
            {
                child?.RecursiveFind(in ray, ref ids);
            }
        }

        /// <summary>
        /// Bundles the frustum, the result set and the box lookup into one value so the recursion
        /// passes a single argument.
        /// </summary>
        public HashSet<int> GetVisibles(in Frustum boundingFrustum, Func<int, BoundingBox> getBox)
        {
            var itemsDistances = new HashSet<int>();
            var param = new VisiblesParams(boundingFrustum, itemsDistances, getBox);
            RecursiveGetVisibles(param);
            return itemsDistances;
        }

        public List<int> Find(in Frustum boundingFrustum)
        {
            var hits = new List<int>();
            RecursiveFind(in boundingFrustum, ref hits);
            return hits;
        }

        void RecursiveFind(in Frustum boundingFrustum, ref List<int> hits)
        {
            // A cell fully inside the frustum adds its whole subtree without further tests; a
            // partial overlap adds this node's ids and tests each child.
            ContainmentType contains = boundingFrustum.Contains(_cell);
            switch (contains)
            {
                case ContainmentType.Contains:
                    hits.AddRange(GetAllItemIds());
                    break;
                case ContainmentType.Intersects:
                    hits.AddRange(_items);
                    foreach (var child in _children!)
                    {
                        child?.RecursiveFind(in boundingFrustum, ref hits);
                    }
                    break;
                case ContainmentType.Disjoint:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public List<int> Find(in BoundingBox boundingBox)
        {
            var hits = new List<int>();
            RecursiveFind(in boundingBox, ref hits);
            return hits;
        }
        void RecursiveFind(in BoundingBox boundingBox, ref List<int> hits)
        {
            // Containment and partial overlap are handled alike, and only a disjoint cell prunes
            // its subtree.
            switch (Collision.BoxContainsBox(boundingBox, _cell))
            {
                case ContainmentType.Contains:
                case ContainmentType.Intersects:
                    hits.AddRange(_items);
                    foreach (var child in _children!)
                    {
                        child?.RecursiveFind(in boundingBox, ref hits);
                    }
                    break;
                case ContainmentType.Disjoint:
                default:
                    break;
            }
        }

        #endregion Find

        /// <summary>
        /// Slot 0 is the root. Each node's children take consecutive slots, reserved before any
        /// child recurses, and ChildrenIndex points at the first of them. Example: a root with
        /// children in octants 2 and 5 reserves slots 1 and 2 and gets ChildrenIndex 1. Children of
        /// the octant-2 child then start at slot 3.
        /// </summary>
        public List<NodeInfo> BuildNodeList()
        {
            var nodeInfos = new List<NodeInfo>();
            var nodeInfo = new NodeInfo(-1, null, null);
            nodeInfos.Add(nodeInfo);
            RecursiveBuildNodeList(0, ref nodeInfos);
            return nodeInfos;
        }

        void RecursiveBuildNodeList(int nodeIndex, ref List<NodeInfo> nodeInfos)
        {
            var childrenIndex = nodeInfos.Count;
            // Overwrites the placeholder reserved for this node; childrenIndex is the slot the
            // next reserved child will take.
            nodeInfos[nodeIndex] = BuildNodeInfo(childrenIndex);

            foreach (var child in _children!)
            {
                if (child != null)
                {
                    var nodeInfo = new NodeInfo(-1, null, null);
                    nodeInfos.Add(nodeInfo);
                }
            }

            foreach (var child in _children!)
            {
                // childrenIndex++ hands each existing child, in octant order, the slot reserved
                // for it above.
                child?.RecursiveBuildNodeList(childrenIndex++, ref nodeInfos);
            }
        }

        NodeInfo BuildNodeInfo(int childrenIndex)
        {
            var childrenOctants = new List<int>();
            for (int i = 0; i < OctantsCount; i++)
            {
                if (_children![i] != null)
                {
                    childrenOctants.Add(i);
                }
            }

            // Leaves record 0, which is the root's slot and so cannot be a real child index.
            if (childrenOctants.Count == 0)
            {
                childrenIndex = 0;
            }

            // Passes this node's own _items list to NodeInfo, not a new list.
            return new NodeInfo(childrenIndex, childrenOctants, _items);
        }

        public BoundingBox GetBox()
        {
            return _cell;
        }

        /// <summary>
        /// The root counts as depth 0, and the value passed in acts as a lower bound on the result.
        /// </summary>
        public int GetMaxDepth(ref int maxDepth)
        {
            return RecursiveGetMaxDepth(0, ref maxDepth);
        }

        private int RecursiveGetMaxDepth(int currentDepth, ref int maxDepth)
        {
            if (currentDepth > maxDepth)
            {
                maxDepth = currentDepth;
            }
            currentDepth++;
            for (int i = 0; i < OctantsCount; i++)
            {
                if (_children![i] != null)
                {
                    maxDepth = _children![i].RecursiveGetMaxDepth(currentDepth, ref maxDepth);
                }
            }

            return maxDepth;
        }

        private readonly struct VisiblesParams
        {
            public readonly Frustum BoundingFrustum;
            public readonly HashSet<int> ItemsDistances;
            public readonly Func<int, BoundingBox> GetBox;

            public VisiblesParams(Frustum boundingFrustum, HashSet<int> itemsDistances, Func<int, BoundingBox> getBox)
            {
                BoundingFrustum = boundingFrustum;
                ItemsDistances = itemsDistances;
                GetBox = getBox;
            }
        }
    }
}
