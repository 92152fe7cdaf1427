/*
 * A lamp row whose ParentId is the id supplied at construction rather than the lamp's own parent.
 * It keeps the on/off icon behaviour.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class LayerLampTreeItem : LampTreeItem
    {
        public LayerLampTreeItem(LCLamp obj, int parentId, TreeIcons icon, FilterType filterType) : base(obj, icon, filterType)
        {
            ParentId = parentId;
        }

        public override int ParentId { get; }

    }
}
