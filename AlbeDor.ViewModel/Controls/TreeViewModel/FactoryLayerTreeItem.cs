/*
 * Maps layered model objects to layer tree items, choosing the item class, icon and FilterType
 * from the object's runtime type and passing the parent id through. Get is the single entry point:
 * a switch expression on the object's type dispatches to private factory methods. Types not
 * covered by the switch throw ArgumentException.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using System;

namespace AlbeDor.ViewModel.Controls.TreeViewModel
{
    class FactoryLayerTreeItem
    {
        public static EntityTreeItem Get(LCLayeredObject entity, int parentId)
        {
            // Switch arms are tested from top to bottom, so an object that matches more than one
            // pattern gets the first arm; the cluster and lamp arms come before the general
            // LCSceneEntity arm. A null entity falls through to the discard arm, where
            // entity.GetType() throws NullReferenceException instead of the ArgumentException.
            return entity switch
            {
                Layer layer => CreateLayerItem(layer, parentId),
                LCRadialCluster => CreateRadialClusterTreeItem(entity, parentId),
                LCCartesianCluster => CreateCartesianClusterTreeItem(entity, parentId),
                LCLamp => CreateLampItem(entity, parentId),
                LCSceneEntity => CreateSceneEntityItem(entity, parentId),
                _ => throw new ArgumentException($"FactoryLayerTreeItem: wrong object type: {entity.GetType()}")
            };
        }

        private static LayerTreeItem CreateLayerItem(LCLayeredObject entity, int parentId)
        {
            return new LayerTreeItem((Layer)entity, parentId, TreeIcons.Layer, FilterType.Layer);
        }

        private static LayerSceneEntityTreeItem CreateSensorItem(LCLayeredObject entity, int parentId)
        {
            return new LayerSceneEntityTreeItem((LCSceneEntity)entity, parentId, TreeIcons.Sensor, FilterType.Sensor);
        }

        private static LayerLampTreeItem CreateLampItem(LCLayeredObject entity, int parentId)
        {
            return new LayerLampTreeItem((LCLamp)entity, parentId, TreeIcons.Lamp, FilterType.Lamp);
        }


        /// <summary>
        /// Chooses the icon: an entity marked IsAlwaysFixed, or one with no children, gets the
        /// SceneEntity icon; any other entity gets the Group icon. Example: IsAlwaysFixed false
        /// with 3 children gives Group, and IsAlwaysFixed true with 3 children gives SceneEntity.
        /// </summary>
        private static LayerSceneEntityTreeItem CreateSceneEntityItem(LCLayeredObject entity, int parentId)
        {
            var sceneEntity = (LCSceneEntity)entity;
            return new LayerSceneEntityTreeItem(sceneEntity, parentId,
                sceneEntity.IsAlwaysFixed || sceneEntity.Children.Count == 0 ? TreeIcons.SceneEntity : TreeIcons.Group,
                FilterType.SceneEntity);
        }

        private static LayerCartesianClusterTreeItem CreateCartesianClusterTreeItem(LCLayeredObject entity, int parentId)
        {
            return new LayerCartesianClusterTreeItem((LCCartesianCluster)entity, parentId, FilterType.Cluster);
        }
        private static LayerRadialClusterTreeItem CreateRadialClusterTreeItem(LCLayeredObject entity, int parentId)
        {
            return new LayerRadialClusterTreeItem((LCRadialCluster)entity, parentId, FilterType.Cluster);
        }

        private static LayerClusterTreeItem CreateClusterItem(LCObject entity, int parentId)
        {
            return new LayerClusterTreeItem((LCBaseCluster)entity, parentId, FilterType.Cluster);
        }
    }
}
