/*
 * Row for a report child with an always-enabled visible column. The column reads and writes the
 * model's Visible and refreshes on the model's VisibilityChanged. Siblings are ranked by their
 * position in the parent report instead of by name.
 */
using AlbeDor.Model.Entities.Report;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    internal class ReportChildTreeItem : EntityTreeItem
    {
        private LCBaseReportChild _model;
        public ReportChildTreeItem(LCBaseReportChild model, TreeIcons icon, FilterType filterType) : base(model, icon, filterType)
        {
            _model = model;
            _model.VisibilityChanged += VisibilityChanged;
        }

        private void VisibilityChanged()
        {
            TryNotifyPropertyChanged(nameof(Visible));
        }

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            // Base teardown runs first, but the model field is separate from Context and is still
            // set here.
            _model.VisibilityChanged -= VisibilityChanged;
            _model = null;
        }

        public override bool EnableVisibleColumn => true;
        public override bool Visible
        {
            // Reads false once teardown has cleared the model.
            get => _model?.Visible ?? false;
            set => _model.Visible = value;
        }



        public override bool TryCompareTo(ITreeItemComparable item, out int result)
        {
            // Applies to any ReportChildTreeItem, including subclasses. If the parent is not an
            // LCReport, the method returns false with result 0. For example, indexes 2 and 5 give
            // -1, and equal indexes give 0.
            if (ParentId == item.ParentId && item is ReportChildTreeItem ritItem)
            {
                if (_model.Parent is LCReport parent)
                {
                    int index0 = parent.GetIndexOf(_model);
                    int index1 = parent.GetIndexOf(ritItem._model);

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



    }
}
