/*
 * Defines the data that moves between the node tree and its packed form. NodeInfo is the per-node
 * record that OctreeNode.BuildNodeList produces, and ChildrenPtr squeezes a node's child-octant
 * mask and first-child index into one uint. FrustumBoxIntersector holds a frustum for box tests.
 */
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex
{
    /// <summary>
    /// The mask occupies the high byte and the child index the low 24 bits. Example: octants 2 and
    /// 5 with index 1 pack to 0x24000001. Any index bits above 24 are dropped.
    /// </summary>
    public readonly struct ChildrenPtr
    {
        const uint PtrMask = 0x00FFFFFF; // младши 24 бита
        const int Shift = 24;

        public readonly byte Mask;
        public readonly uint Ptr;

        public ChildrenPtr(List<int> octants, uint ptr)
        {
            Mask = OctreeSplit.GetMask(octants);
            Ptr = ptr & PtrMask;
        }

        public ChildrenPtr(uint packedData)
        {
            Mask = (byte)(packedData >> Shift);
            Ptr = packedData & PtrMask;
        }

        public uint GetPackedData()
        {
            // Ptr is masked again here, so the high byte holds only the mask even for a value
            // built any other way.
            return ((uint)Mask << Shift) + (Ptr & PtrMask);
        }
    }

    public partial class FrustumBoxIntersector : IBoxIntersector
    {
        private readonly Frustum _frustum;

        public FrustumBoxIntersector(Frustum frustum)
        {
            _frustum = frustum;
        }
    }

    public class NodeInfo
    {
        /// <summary>
        /// Slot of the first child in the node list, or 0 when the node has none.
        /// </summary>
        public readonly int ChildrenIndex;
        public readonly List<int> ChildrenOctants;
        public readonly List<int> Items;

        public NodeInfo(int childrenIndex, List<int> childrenOctants, List<int> items)
        {
            ChildrenIndex = childrenIndex;
            ChildrenOctants = childrenOctants;
            Items = items;
        }
    }
}
