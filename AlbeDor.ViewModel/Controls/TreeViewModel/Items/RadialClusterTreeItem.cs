/*
 * Shows a radial cluster with the cluster icon pair and a label formatted from
 * Resources.RadialClusterOf with the cluster's name and instance count.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    /// <summary>
    /// 径向簇
    /// </summary>
    public class RadialClusterTreeItem : SceneObjectTreeItem
    {
        public RadialClusterTreeItem(
            LCRadialCluster obj,
            FilterType filterType)
            : base(
                  obj,
                  TreeIcons.Cluster,
                  TreeIcons.ClusterLock,
                  filterType)
        {
            _cluster = obj;
        }

        /// <summary>
        /// Readonly and never cleared, because this class adds nothing to UnsubscribeFromAllEvents,
        /// so the label stays available after teardown.
        /// </summary>
        private readonly LCRadialCluster _cluster;
        public override string DisplayName =>
            _cluster != null ?
            string.Format(Resources.RadialClusterOf, _cluster.Name, _cluster.GetCountOfInstance) : string.Empty;
    }
}
