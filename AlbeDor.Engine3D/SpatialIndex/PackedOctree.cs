/*
 * Flattens a list of node descriptions into a PackedNode array plus one int array of overflow item
 * runs, then answers ray and frustum queries by walking from the node at index 0. Child boxes are
 * not stored; they are recomputed from the parent box and the octant mask during traversal.
 * Results collect in one FoundItems list that each Find clears and returns, so a returned list is
 * overwritten by the next query.
 */
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex;

public class PackedOctree
{
    public PackedOctree(List<NodeInfo> nodeInfos, BoundingBox rootBox)
    {
        FoundItems = [];
        // With a null or empty list, PackedNodes and Items stay null and every Find returns a new
        // empty list.
        IsValidParams = nodeInfos != null && nodeInfos.Count > 0;
        if (!IsValidParams)
        {
            return;
        }

        RootBox = rootBox;
        if (nodeInfos == null)
        {
            return;
        }

        PackedNodes = new PackedNode[nodeInfos.Count];
        var itemsPtr = 0;
        var items = new List<int>();
        for (var i = 0; i < nodeInfos.Count; i++)
        {
            var nodeInfo = nodeInfos[i];
            var packedNode = new PackedNode(nodeInfo, (uint)itemsPtr, out var packedItemsCount);
            PackedNodes[i] = packedNode;
            // Items not stored inline are written as a run: a count, then the ids. A leaf with
            // five items packs one, so [4, b, c, d, e] is appended and itemsPtr advances by 5 to
            // where the next run starts.
            var notPackedItemsCount = nodeInfo.Items.Count - packedItemsCount;
            if (notPackedItemsCount > 0)
            {
                var start = packedItemsCount;
                items.Add(notPackedItemsCount);
                items.AddRange(nodeInfo.Items.GetRange(start, notPackedItemsCount));
                itemsPtr = itemsPtr + 1 + notPackedItemsCount;
            }
        }

        Items = items.ToArray();
    }

    private PackedNode[] PackedNodes { get; }
    private int[] Items { get; }

    private bool IsValidParams { get; }
    private BoundingBox RootBox { get; }
    private List<int> FoundItems { get; }

    public List<int> Find(Ray ray)
    {
        IBoxIntersector boxIntersector = new RayBoxIntersector(ray);
        // The identity flag lets RecursiveFind test raw node boxes without transforming them.
        var identity = System.Numerics.Matrix4x4.Identity;
        return Find(ref boxIntersector, ref identity, true);
    }

    public List<int> Find(in Frustum frustum, ref System.Numerics.Matrix4x4 transform)
    {
        IBoxIntersector boxIntersector = new FrustumBoxIntersector(frustum);
        return Find(ref boxIntersector, ref transform, transform.IsIdentity);
    }

    private List<int> Find(ref IBoxIntersector boxIntersector, ref System.Numerics.Matrix4x4 transform, bool isIdentityTransform)
    {
        if (!IsValidParams)
        {
            return [];
        }

        var rootBox = RootBox;
        FoundItems.Clear();
        RecursiveFind(ref boxIntersector, in rootBox, ref transform, isIdentityTransform, PackedNodes[0]);
        return FoundItems;
    }

    private void RecursiveFind(ref IBoxIntersector boxIntersector, in BoundingBox box, ref System.Numerics.Matrix4x4 transform, bool isIdentityTransform, PackedNode node)
    {
        // With a non-identity transform the node box goes through GetInclusiveBox first. A miss
        // skips the node and its whole subtree.
        var visible = isIdentityTransform ? boxIntersector.Intersects(box)
            : boxIntersector.Intersects(box.GetInclusiveBox(transform));
        if (!visible)
        {
            return;
        }

        node.Unpack(out var uNode);
        bool hasItems = false;

        switch (uNode.Kind)
        {
            case PackedNode.ItemAndChildren:
                FoundItems.Add(uNode.Item1);
                hasItems = true;
                break;
            case PackedNode.PtrAndChildren:
                AddToFoundItems((int)uNode.ItemsPptr);
                hasItems = true;
                break;
            case PackedNode.Item1AndItem2:
                FoundItems.Add(uNode.Item1);
                FoundItems.Add(uNode.Item2);
                break;
            case PackedNode.PtrAndItem:
                FoundItems.Add(uNode.Item1);
                AddToFoundItems((int)uNode.ItemsPptr);
                break;
        }

        // Only the two layouts that carry children set hasItems, so traversal stops at leaves
        // after collecting their items.
        if (!hasItems)
        {
            return;
        }

        var mask = uNode.ChildrenPtr.Mask;
        uint ptr = uNode.ChildrenPtr.Ptr;
        for (int i = 0; i < OctreeSplit.OctantsCount; i++)
        {
            // ptr advances only for octants present in the mask, so the k-th present child is
            // PackedNodes[Ptr + k].
            if (OctreeSplit.GetByMask(in box, mask, i, out var childBox))
            {
                RecursiveFind(ref boxIntersector, in childBox, ref transform, isIdentityTransform,
                    PackedNodes[ptr]);
                ptr++;
            }
        }
    }

    private void AddToFoundItems(int itemPtr)
    {
        if (itemPtr == PackedNode.EmptyItemPtr)
        {
            return;
        }

        // A run starts with its length, and the ids follow it.
        var count = Items[itemPtr];
        var range = new ArraySegment<int>(Items, itemPtr + 1, count);
        FoundItems.AddRange(range);
    }
}
