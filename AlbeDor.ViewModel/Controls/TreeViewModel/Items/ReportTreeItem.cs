/*
 * Wraps a report with a fixed icon. All behaviour, including name-based sibling ranking, comes
 * from EntityTreeItem.
 */
using AlbeDor.Model.Entities.Report;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    internal class ReportTreeItem : EntityTreeItem
    {
        public ReportTreeItem(LCReport model, TreeIcons icon, FilterType filterType) : base(model, icon, filterType)
        {
        }

    }
}
