/*
 * Builds a picking cache from a mesh's first LOD: a local-space bounding box, an array of
 * local-space triangles, and an octree over per-triangle bounds keyed by triangle index. The
 * coarse ray, frustum and box tests work only on bounds. Ray picking moves the ray into mesh space
 * with the inverse instance transform, asks the octree for candidate triangle indices, keeps the
 * nearest hit, and maps it back to world space. Frustum picking passes the instance transform to
 * the octree and then tests world-space copies of the candidate triangles. An unsupported mesh
 * leaves the triangle array empty and the octree null, so every picking method returns false for
 * it.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Mathematics;
using AlbeDor.CommonEntities.Cache;

namespace AlbeDor.Engine3D.Renderer.Resources
{
    // 拾取几何缓存：包围体 + 八叉树 + 三角形列表
    public partial class PickableMesh
    {
        private readonly AlbeDor.Mathematics.BoundingBox _bounds;
        private readonly AlbeDor.Engine3D.SpatialIndex.MeshOctree _octree;
        private readonly AlbeDor.Mathematics.Triangle[] _triangles;

        public PickableMesh(LCMesh mesh) {
            var lod = mesh.GetLod(0);
            // A missing LOD 0, an index count that is not a multiple of 3, or a primitive type
            // other than triangle list or strip gives an empty cache. In that case _octree is
            // never assigned and stays null, which the picking methods check before using it.
            if (lod == null || (lod.Indices.Length % 3) != 0 ||
                (lod.PrimitiveType != CommonEntities.Enums.PrimitiveTypes.TriangleList &&
                 lod.PrimitiveType != CommonEntities.Enums.PrimitiveTypes.TriangleStrip)) {
                _triangles = Array.Empty<AlbeDor.Mathematics.Triangle>();
                _bounds = AlbeDor.Mathematics.BoundingBox.Zero;
                return;
            }
            _bounds = lod.Bounds;
            var positions = lod.Positions;
            var indices = lod.Indices;
            // Each triple of indices makes one triangle, so 36 indices give 12 triangles and 12
            // octree items.
            var octreeItems = new List<AlbeDor.Engine3D.SpatialIndex.OctreeItem>(indices.Length / 3);
            _triangles = new AlbeDor.Mathematics.Triangle[indices.Length / 3];

            for (int idx = 0; idx < indices.Length; idx += 3) {
                var v1 = positions[indices[idx]];
                var v2 = positions[indices[idx + 1]];
                var v3 = positions[indices[idx + 2]];

                var triangle = new AlbeDor.Mathematics.Triangle(v1, v2, v3);
                var triangleBounds = new AlbeDor.Mathematics.BoundingBox(v1, v2, v3);
                // The item id idx / 3 equals the triangle's slot in _triangles, so indices
                // returned by the octree can index _triangles directly.
                var treeItem = new AlbeDor.Engine3D.SpatialIndex.OctreeItem(idx / 3, triangleBounds);
                octreeItems.Add(treeItem);
                _triangles[idx / 3] = triangle;
            }

            _octree = new AlbeDor.Engine3D.SpatialIndex.MeshOctree(octreeItems, AlbeDor.Engine3D.SpatialIndex.OctreeParams.Default);
        }

        #region 包围盒相交/相容检测

        public bool Intersects(AlbeDor.Mathematics.Ray ray, Matrix4x4 instanceTransform) {
            // The ray is moved into mesh space rather than the box into world space, so the
            // untransformed local _bounds can be tested as stored.
            Matrix4x4.Invert(instanceTransform, out Matrix4x4 inv);
            var invertedRay = ray.Transform(ref inv);
            return AlbeDor.Mathematics.Collision.RayIntersectsBox(ref invertedRay, in _bounds);
        }

        public bool Intersects(AlbeDor.Mathematics.Frustum boundingFrustum, ref Matrix4x4 instanceTransform) {
            // Any overlap with the transformed bounds counts, whether the frustum partly or fully
            // contains them; only Disjoint gives false.
            var originalBounds = GetInclusiveBoundingBox(instanceTransform);
            var containmentType = boundingFrustum.Contains(originalBounds);
            return containmentType != Mathematics.ContainmentType.Disjoint;
        }

        public bool Intersects(ref AlbeDor.Mathematics.BoundingBox boundingBox, ref Matrix4x4 instanceTransform) {
            var originalBounds = GetInclusiveBoundingBox(instanceTransform);
            var result = AlbeDor.Mathematics.Collision.BoxContainsBox(boundingBox, originalBounds);
            return result != Mathematics.ContainmentType.Disjoint;
        }

        /// <summary>
        /// Unlike Intersects, a box that is only partly inside the frustum returns false.
        /// </summary>
        public bool ContainedIn(ref Mathematics.Frustum boundingFrustum, ref Matrix4x4 instanceTransform) {
            var originalBounds = GetInclusiveBoundingBox(instanceTransform);
            var containmentType = boundingFrustum.Contains(originalBounds);
            return containmentType == Mathematics.ContainmentType.Contains;
        }

        public bool ContainedIn(ref AlbeDor.Mathematics.BoundingBox boundingBox, ref Matrix4x4 instanceTransform) {
            var originalBounds = GetInclusiveBoundingBox(instanceTransform);
            var result = AlbeDor.Mathematics.Collision.BoxContainsBox(boundingBox, originalBounds);
            return result == AlbeDor.Mathematics.ContainmentType.Contains;
        }
        #endregion

        #region 射线拾取

        public bool PickTriangle(AlbeDor.Mathematics.Ray ray, Matrix4x4 instanceTransform,
            out AlbeDor.Mathematics.Triangle transformedTriangle, out Vector3 hitPoint, out float dist) {
            int hitTriIndex = GetPickedTriangleId(in ray, ref instanceTransform, out hitPoint, out dist);
            if (hitTriIndex < 0) {
                transformedTriangle = null;
                return false;
            }
            // _triangles holds local-space vertices, so the caller receives a world-space copy and
            // the cached triangle is left unchanged.
            transformedTriangle = _triangles[hitTriIndex].Transform(ref instanceTransform);
            return true;
        }

        public bool PickTriangle(AlbeDor.Mathematics.Ray ray, Matrix4x4 instanceTransform, out float dist) {
            int hitTriIndex = GetPickedTriangleId(in ray, ref instanceTransform, out _, out dist);
            return hitTriIndex >= 0;
        }

        public bool PickTriangles(in AlbeDor.Mathematics.Frustum frustum, Matrix4x4 instanceTransform, bool entirely) {
            if (_octree == null) return false;

            var indices = _octree.Find(in frustum, ref instanceTransform);

            if (entirely) {
                // If the octree returned fewer candidates than there are triangles, at least one
                // triangle is not in the frustum, so the loop can be skipped.
                if (indices.Count < _triangles.Length) return false;
                foreach (var i in indices) {
                    var t = _triangles[i].Transform(ref instanceTransform);
                    if (!frustum.Contains(t)) return false;
                }
                return true;
            }

            // In partial mode a single triangle that intersects the frustum is enough to succeed.
            foreach (var i in indices) {
                var t = _triangles[i].Transform(ref instanceTransform);
                if (frustum.Intersects(t)) return true;
            }
            return false;
        }
        #endregion

        #region 工具方法

        private int GetPickedTriangleId(in AlbeDor.Mathematics.Ray ray, ref Matrix4x4 transform,
            out Vector3 hitPoint, out float dist) {
            hitPoint = Vector3.Zero;
            dist = 0f;
            if (_octree == null) return -1;

            Matrix4x4.Invert(transform, out Matrix4x4 inv);
            var invertedRay = ray.Transform(ref inv);

            // The octree only narrows the set of candidates; each candidate still needs an exact
            // ray-triangle test.
            var indices = _octree.Find(invertedRay);
            if (indices.Count == 0) return -1;

            int hitTriIndex = GetClosestTriangleIndex(in invertedRay, indices, out dist);
            if (hitTriIndex == -1) return -1;

            // dist is measured in mesh space, so it is recomputed in world space after the hit
            // point is transformed back. With a uniform scale of 2, a hit 3 units along a unit
            // local direction lies 6 units from the world ray origin.
            hitPoint = invertedRay.Position + dist * invertedRay.Direction;
            hitPoint = Vector3.Transform(hitPoint, transform);
            dist = Vector3.Distance(hitPoint, ray.Position);
            return hitTriIndex;
        }

        /// <summary>
        /// Scans all candidates and keeps the hit with the smallest distance. It returns -1 when
        /// none of them hit, and distance is then left at float.MaxValue.
        /// </summary>
        private int GetClosestTriangleIndex(in AlbeDor.Mathematics.Ray invertedRay, List<int> indices, out float distance) {
            distance = float.MaxValue;
            int index = -1;
            float currentDist = 0f;
            foreach (var treeIndex in indices) {
                var t1 = _triangles[treeIndex].V1;
                var t2 = _triangles[treeIndex].V2;
                var t3 = _triangles[treeIndex].V3;
                if (AlbeDor.Mathematics.Collision.RayIntersectsTriangle(invertedRay, t1, t2, t3, ref currentDist)) {
                    if (distance > currentDist) {
                        index = treeIndex;
                        distance = currentDist;
                    }
                }
            }
            return index;
        }
        #endregion

        /// <summary>
        /// This is zero for a mesh that was rejected in the constructor.
        /// </summary>
        public int TrianglesCount => _triangles.Length;
    }
}
