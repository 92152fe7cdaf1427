/*
 * Removes the visualization pages among the selected tree view items in one history action. The
 * command is enabled only when at least one selected item wraps such a page.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using System.Linq;
using AlbeDor.Model.Entities.Report;

namespace AlbeDor.ViewModel.Commands;

public class RemoveVisualizationPageCmd : CustomCommand
{
    private readonly LCObjectTreeViewModel _treeViewModel;

    public RemoveVisualizationPageCmd(LCObjectTreeViewModel treeViewModel)
    {
        _treeViewModel = treeViewModel;
        Predicate = new(_ => CanExecute());
    }

    public override void Execute(object parameter)
    {
        // OfType skips items of other kinds, so a mixed selection removes only its pages and
        // leaves the rest.
        var pages = _treeViewModel.SelectedItems.Select(x => x.Context).OfType<LCReportVisualizationPage>().ToList();
        HistoryCommandBuilder.Current.RemoveVisualizationPages(pages);
    }

    private bool CanExecute()
    {
        return _treeViewModel.SelectedItems.Any(x => x.Context is LCReportVisualizationPage);
    }
}
