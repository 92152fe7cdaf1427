/*
 * Row for a visualization page with an always-enabled visible column bound to the page's Visible,
 * refreshed on VisibilityChanged while the row is displayed. Sibling pages are ranked by their
 * index in the parent visualization, so the tree follows page order rather than names.
 */
using AlbeDor.Model.Entities.Report;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    internal class ReportVisualizationPageTreeItem : EntityTreeItem
    {
        private LCReportVisualizationPage _model;
        public ReportVisualizationPageTreeItem(LCReportVisualizationPage model, TreeIcons icon, FilterType filterType) : base(model, icon, filterType)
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
            // Detaching uses the model field, which base teardown leaves in place.
            _model.VisibilityChanged -= VisibilityChanged;
            _model = null;
        }

        public override bool EnableVisibleColumn => true;
        public override bool Visible
        {
            get => _model.Visible;
            set => _model.Visible = value;
        }
        public override bool TryCompareTo(ITreeItemComparable item, out int result)
        {
            if (ParentId == item.ParentId && item is ReportVisualizationPageTreeItem rvptItem)
            {
                // Both pages are looked up in this page's parent. IndexOfPage results 0 and 3 give
                // -1, the reverse gives 1, and equal indexes give 0.
                LCReportVisualization parent = _model.Parent;
                int index0 = parent.IndexOfPage(_model);
                int index1 = parent.IndexOfPage(rvptItem._model);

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
            result = 0;
            return false;
        }
    }
}
