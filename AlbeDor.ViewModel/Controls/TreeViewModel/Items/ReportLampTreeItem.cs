/*
 * Row for a report lamp, labelled with its name and quantity, with no visible column and no events
 * of its own. Siblings are ranked by the lamp's position in the parent data sheet's Lamps list.
 */
using AlbeDor.Model.Entities.Report;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    internal class ReportLampTreeItem : EntityTreeItem
    {
        private ReportLamp _model;
        public ReportLampTreeItem(ReportLamp model, TreeIcons icon, FilterType filterType) : base(model, icon, filterType)
        {
            _model = model;
        }

        public override bool EnableVisibleColumn => false;
        /// <summary>
        /// A lamp named Spot with quantity 4 shows as Spot[4].
        /// </summary>
        public override string DisplayName => _model.Name + "[" + _model.Quantity + "]";

        public override bool TryCompareTo(ITreeItemComparable item, out int result)
        {
            if (ParentId == item.ParentId && item is ReportLampTreeItem rltItem)
            {
                // When the parent is not LCReportDataSheets, the rows are not ranked and the
                // method returns false. Otherwise the two IndexOf results decide between -1, 0 and
                // 1.
                if (_model.Parent is LCReportDataSheets parent)
                {
                    int index0 = parent.Lamps.IndexOf(_model);
                    int index1 = parent.Lamps.IndexOf(rltItem._model);

                    if (index0 < index1)
                    {
                        result = -1;
                    }
                    else if (index0 > index1)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                    return true;
                }
            }
            result = 0;
            return false;
        }

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            _model = null;
        }
    }
}
