/*
 * Adds a page to the first LCReportVisualization selected in the object tree, and the command is
 * enabled only while such an item is selected. The page is created with the project path, a fresh
 * id, the report as its parent and a "Visualization page" name scoped to the report. It is
 * attached to the report, and then its addition and selection are recorded in one history
 * container.
 */
using System.Linq;
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.TreeViewModel;

namespace AlbeDor.ViewModel.Commands
{
    public class AddVisualizationPageCmd : CustomCommand
    {
        private readonly LCObjectTreeViewModel _treeViewModel;
        private readonly IProjectManager _projectManager;
        private readonly DocumentationManager _documentationManager;

        public AddVisualizationPageCmd(LCObjectTreeViewModel treeViewModel,
        IProjectManager projectManager,
        DocumentationManager documentationManager)
        {
            _projectManager = projectManager;
            _documentationManager = documentationManager;
            _treeViewModel = treeViewModel;

            Predicate = _ => CanExecute();
        }

        public override void Execute(object parameter)
        {
            // Selected items that are not reports are skipped. If none of them is a report, the
            // method returns without changing anything.
            var report = _treeViewModel.SelectedItems.Select(x => x.Context).FirstOrDefault(x => x is LCReportVisualization) as LCReportVisualization;
            if (report == null) return;

            var newPage = new LCReportVisualizationPage1(_projectManager.GetProjectPath());
            newPage.Id = _documentationManager.GetNewCurrentId();
            newPage.Parent = report;
            newPage.Name = _documentationManager.GetNewName("Visualization page", report.Id);

            // The page is attached to the report outside history, before AddDocumentationObjects
            // is recorded.
            report.AddPage(newPage);

            HistoryCommandBuilder.Current.OpenContainer();
            HistoryCommandBuilder.Current.AddDocumentationObjects(new[] { newPage });
            HistoryCommandBuilder.Current.SelectObjects(new[] { newPage });
            HistoryCommandBuilder.Current.CloseContainer();
        }

        private bool CanExecute()
        {
            return _treeViewModel.SelectedItems.Any(x => x.Context is LCReportVisualization);
        }
    }
}
