/*
 * Shows any cluster beneath a layer with the cluster icon pair. ParentId is fixed at construction
 * to the given id rather than read from the cluster, so TryCompareTo ranks it with that parent's
 * rows.
 */
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    /// <summary>
    /// 图层下的簇
    /// </summary>
    public class LayerClusterTreeItem : SceneObjectTreeItem
    {
        public LayerClusterTreeItem(LCBaseCluster obj, int parentId, FilterType filterType)
            : base(
                  obj,
                  TreeIcons.Cluster,
                  TreeIcons.ClusterLock,
                  filterType)
        {
            ParentId = parentId;
        }
        public override int ParentId { get; }
    }
}
