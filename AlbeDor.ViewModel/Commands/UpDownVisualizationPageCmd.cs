/*
 * Moves the visualization pages selected in the object tree up or down. The direction is fixed for
 * each instance by isUp, and the tree is marked for sorting afterwards.
 */
using AlbeDor.Model.Entities.Report;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    public class UpDownVisualizationPageCmd : CustomCommand
    {
        private readonly LCObjectTreeViewModel _treeViewModel;
        private readonly bool _isUp;
        public UpDownVisualizationPageCmd(LCObjectTreeViewModel treeViewModel, bool isUp)
        {
            _treeViewModel = treeViewModel;
            _isUp = isUp;
            Predicate = _ => CanExecute();
        }

        public override void Execute(object parameter)
        {
            // Selected tree items whose context is not a visualization page are skipped.
            var pages = _treeViewModel.SelectedItems.Select(x => x.Context).OfType<LCReportVisualizationPage>().ToList();
            // Execute does not re-check the predicate, so this guard covers a call made while no
            // page is selected.
            if (!pages.Any())
            {
                return;
            }
            HistoryCommandBuilder.Current.UpDownVisualizationPages(pages, _isUp);
            // The tree is flagged for re-sorting after the history command runs.
            _treeViewModel.NeedSort = true;
        }

        private bool CanExecute()
        {
            return _treeViewModel.SelectedItems.Any(x => x.Context is LCReportVisualizationPage);
        }
    }
}
