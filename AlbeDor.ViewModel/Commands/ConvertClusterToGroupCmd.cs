/*
 * Turns the selected clusters into groups as a single history operation. The command is enabled
 * only when the transformation selection is non-empty and made up entirely of clusters.
 */
using System;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands;

internal class ConvertClusterToGroupCmd : CustomCommand
{
    private readonly ISelection _selection;

    public ConvertClusterToGroupCmd(ISelection selection)
    {
        _selection = selection;
        Predicate = _ => CanExecute();
    }

    public override void Execute(object parameter)
    {
        // All selected clusters are handed to the history builder together, so one undo restores
        // every one of them.
        HistoryCommandBuilder.Current.ConvertClusterToGroup(_selection.TransformationObjects.OfType<LCBaseCluster>().ToList());
    }

    private bool CanExecute()
    {
        // Without the Any check, All would return true for an empty selection and enable the
        // command with nothing to convert.
        return _selection.TransformationObjects.Any() && _selection.TransformationObjects.All(x => x is LCBaseCluster);
    }
}
