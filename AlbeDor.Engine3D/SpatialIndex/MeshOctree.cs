/*
 * Builds an octree once from a list of items and answers ray and frustum queries from a packed
 * form of it. The root cell is the union of all item boxes. Each item is inserted into that root
 * with the given parameters. The finished node tree is then flattened into a node list, which is
 * handed to PackedOctree with the root box.
 */
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.SpatialIndex
{
    /// <summary>
    /// BoundingOctree
    /// </summary>
    public sealed class MeshOctree
    {
        private readonly OctreeParams _octreeParams;
        private readonly PackedOctree _packedOctree;

        public MeshOctree(List<OctreeItem> octreeItems, OctreeParams octreeParams)
        {
            // Must be assigned before CreateRoot runs, because every insertion inside it reads
            // these limits.
            _octreeParams = octreeParams;
            var node = CreateRoot(octreeItems);
            _packedOctree = new PackedOctree(node.BuildNodeList(), node.GetBox());
        }

        private OctreeNode CreateRoot(List<OctreeItem> octreeItems)
        {
            var boundingBoxes = octreeItems.ConvertAll(x => x.Box);
            var boundingBox = BoundingBox.GetUnionBoundingBox(boundingBoxes);
            var node = new OctreeNode(boundingBox);
            foreach (var item in octreeItems)
            {
                node.Add(item, _octreeParams);
            }

            return node;
        }

        public List<int> Find(Ray ray) => _packedOctree.Find(ray);

        public List<int> Find(in Frustum frustum, ref Matrix4x4 transform) => _packedOctree.Find(in frustum, ref transform);
    }
}
