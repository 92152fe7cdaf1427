/*
 * Report child row for a visualization. It forwards PagesChanged as a children-order change so
 * listeners can re-sort its page rows, and its visibility switch cascades to every page.
 */
using AlbeDor.Model.Entities.Report;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    internal class ReportVisualizationTreeItem : ReportChildTreeItem
    {
        private readonly LCReportVisualization _model;
        public ReportVisualizationTreeItem(LCReportVisualization model, TreeIcons icon, FilterType filterType) : base(model, icon, filterType)
        {
            _model = model;
            _model.PagesChanged += OnPagesChanged;
        }

        private void OnPagesChanged()
        {
            ChangeChildrenOrder();
        }

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();

            // Uses this class's own model field, which base teardown does not clear.
            _model.PagesChanged -= OnPagesChanged;
        }

        public override bool EnableVisibleColumn => true;
        public override bool Visible
        {
            get => _model.Visible;
            set
            {
                // Each page gets the same value before the visualization's own Visible is set.
                foreach (var page in _model.Pages)
                {
                    page.Visible = value;
                }
                _model.Visible = value;
            }
        }


    }
}
