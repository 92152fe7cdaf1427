/*
 * A scene entity row whose ParentId is fixed to the constructor argument, so the entity is ranked
 * among that parent's rows.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class LayerSceneEntityTreeItem : SceneEntityTreeItem
    {
        public LayerSceneEntityTreeItem(LCSceneEntity obj, int parentId, TreeIcons icon, FilterType filterType) : base(obj, icon, filterType)
        {
            ParentId = parentId;
        }
        public override int ParentId { get; }

    }
}
