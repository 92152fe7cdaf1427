/*
 * A radial cluster row whose ParentId returns the id given to the constructor, stored in a field,
 * instead of the cluster's own parent id.
 */
using AlbeDor.Model.Entities.Nondrawable.Cluster;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    /// <summary>
    /// 图层下的径向簇
    /// </summary>
    public class LayerRadialClusterTreeItem : RadialClusterTreeItem
    {
        private int _parentId;
        public LayerRadialClusterTreeItem(LCRadialCluster obj, int parentId, FilterType filterType) : base(obj, filterType)
        {
            _parentId = parentId;
        }

        public override int ParentId => _parentId;
    }
}
