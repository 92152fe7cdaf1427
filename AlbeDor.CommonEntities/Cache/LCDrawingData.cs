/*
 * Describes a scene as a tree of nodes, each with a name, a local position, orientation and scale,
 * an optional mesh-and-material pair, and a list of child nodes. The node methods walk that tree
 * depth-first. GetAllChildren collects every descendant in pre-order, and GetAllMeshes collects
 * the mesh of each node that has drawing data, the start node included. HasMeshes reports whether
 * any node in the subtree has drawing data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities.Color;

namespace AlbeDor.CommonEntities.Cache {
    /// <summary>
    /// 绘图数据，构建LCDrawingDataNode
    /// </summary>
    public class LCDrawingData {
        public LCDrawingData(LCMesh mesh, LCMaterial material) {
            Mesh = mesh;
            Material = material;
        }
    
        public LCMesh Mesh {
            get;
            set;
        }
    
        /// <summary>
        /// Getter-only, so the material is fixed by the constructor while Mesh can still be
        /// replaced.
        /// </summary>
        public LCMaterial Material {
            get;
        }
    }
    
    /// <summary>
    /// 绘图数据树节点
    /// </summary>
    public class LCDrawingDataNode {
        public LCDrawingDataNode() {
            // Children is publicly settable, but every walk below enumerates it, so it must not be
            // set to null.
            Children = new List<LCDrawingDataNode>();
            Scale = Vector3.One;
            Orientation = Quaternion.Identity;
            Position = Vector3.Zero;
        }

        public string? Name { get; set; }
        
        /// <summary>
        /// 子节点绘图数据
        /// </summary>
        public List<LCDrawingDataNode> Children { get; set; }
        
        public LCDrawingData? DrawingData { get; set; }
        
        /// <summary>
        /// 位置
        /// </summary>
        public Vector3 Position { get; set; }
        
        /// <summary>
        /// 方向
        /// </summary>
        public Quaternion Orientation { get; set; }
        
        /// <summary>
        /// 缩放
        /// </summary>
        public Vector3 Scale { get; set; }
        
        /// <summary>
        /// 获取当前节点及其子节点的所有网格
        /// </summary>
        public IEnumerable<LCMesh> GetAllMeshes() {
            var meshes = new List<LCMesh>();
            GetDrawingDataNodeMesh(this, meshes);
            // Distinct drops repeats when several nodes share one mesh, using LCMesh's default
            // equality; the result is a lazily evaluated sequence.
            return meshes.Distinct();
        }
        
        /// <summary>
        /// 获取所有子孙节点
        /// </summary>
        public List<LCDrawingDataNode> GetAllChildren() {
            // The start node itself is excluded; each child is followed by its own descendants
            // before the next sibling, so a root with children A (holding A1) and B yields A, A1,
            // B.
            var items = new List<LCDrawingDataNode>();
            GetChildrenRecursive(this, ref items);
            return items;
        }
        
        /// <summary>
        /// 递归获取子节点集合
        /// </summary>
        private static void GetChildrenRecursive(LCDrawingDataNode node, ref List<LCDrawingDataNode> items) {
            foreach (var childNode in node.Children)
            {
                items.Add(childNode);
                GetChildrenRecursive(childNode, ref items);
            }
        }
        
        /// <summary>
        /// 递归获取节点网格
        /// </summary>
        private static void GetDrawingDataNodeMesh( LCDrawingDataNode drawingDataNode, List<LCMesh> meshes) {
            if (drawingDataNode.DrawingData != null) {
                meshes.Add(drawingDataNode.DrawingData.Mesh);
            }
            foreach (var node in drawingDataNode.Children) {
                GetDrawingDataNodeMesh(node, meshes);
            }
        }
        
        /// <summary>
        /// 获取此节点是否存在网格
        /// </summary>
        public bool HasMeshes() {
            // Short-circuits: true at once if this node has drawing data, otherwise stops at the
            // first child subtree that has some.
            return DrawingData != null || Children.Any(subNode => subNode.HasMeshes());
        }
    }
}
