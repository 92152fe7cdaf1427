/*
 * Converts a loaded model's node tree into a tree of LCSceneEntity objects linked through Parent.
 * GetInstance builds the root entity from the root node's pivot, scale and name. When the root
 * node draws, it also adds a group entity carrying resource data for drawable descendants. It then
 * hands the root node and root entity to ConvertNodeToSceneEntity, which mirrors each child node
 * depth-first.
 */
using AlbeDor.CommonEntities.Cache;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Drawable;
using System.Linq;
using System.Numerics;

namespace AlbeDor.Model.Utils
{
    public static class LCSceneEntityHelper
    {
        public static LCSceneEntity GetInstance(LCModelData modelData)
        {
            // The nested PivotPoint initializer sets Position and Orientation on the pivot object
            // the new entity already holds; it does not assign a new one.
            var rootScene = new LCSceneEntity
            {
                PivotPoint = { Position = modelData.RootNode.Position, Orientation = modelData.RootNode.Orientation },
                OriginalScale = modelData.RootNode.Scale,
                Name = modelData.RootNode.Name
            };
            // Runs only when the root itself draws. Its drawable descendants are gathered into one
            // group entity with an identity transform, while the bounds and luminary flag come
            // from the root's own mesh.
            if (modelData.RootNode.DrawingData != null)
            {
                var dataInscene = modelData.RootNode.GetAllChildren()
                   .Where(x => x.DrawingData != null).Select(x => x.DrawingData);
                var rootGroup = new LCSceneEntity { Position = Vector3.Zero, Orientation = Quaternion.Identity, OriginalScale = Vector3.One };
                foreach (var data in dataInscene)
                {
                    var resData = new ResourceData { InstanceId = 0, MeshId = data.Mesh.Id, MaterialId = data.Material.Id };
                    rootGroup.AddResourceData(resData);
                }
                rootGroup.Name = modelData.RootNode.Name;
                rootGroup.Parent = rootScene;
                rootGroup.Bounds = modelData.RootNode.DrawingData.Mesh.GetBounds();
                rootGroup.IsLuminarySurface = modelData.RootNode.DrawingData.Mesh.IsLuminary;
            }

            ConvertNodeToSceneEntity(modelData.RootNode, rootScene);

            return rootScene;
        }

        static void ConvertNodeToSceneEntity(LCDrawingDataNode node, LCSceneEntity sceneNode)
        {
            foreach (var childNode in node.Children)
            {
                var newSceneNode = new LCSceneEntity
                {
                    Name = childNode.Name,
                    Parent = sceneNode,
                    PivotPoint = { Position = childNode.Position, Orientation = childNode.Orientation },
                    OriginalScale = childNode.Scale
                };
                if (childNode.DrawingData != null)
                {
                    // Each drawable child carries exactly one ResourceData, always with InstanceId
                    // 0.
                    var resData = new ResourceData { InstanceId = 0, MeshId = childNode.DrawingData.Mesh.Id, MaterialId = childNode.DrawingData.Material.Id };
                    newSceneNode.AddResourceData(resData);
                    newSceneNode.IsLuminarySurface = childNode.DrawingData.Mesh.IsLuminary;
                    newSceneNode.Bounds = childNode.DrawingData.Mesh.GetBounds();
                }

                if (childNode.Children.Any())
                {
                    ConvertNodeToSceneEntity(childNode, newSceneNode);
                }
            }
        }
    }
}
