/*
 * Merges the selected layers in one history action and is enabled only when more than one layer is
 * selected.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands;

internal class MergeLayersCmd : CustomCommand
{
	private readonly ISelection _selection;

	public MergeLayersCmd(ISelection selection)
	{
		_selection = selection;
		Predicate = new (_ => _selection.Objects.OfType<Layer>().Count() > 1);
	}

	public override void Execute(object parameter)
	{
		List<Layer> layers = _selection.Objects.OfType<Layer>().ToList();
		// Execute does not recheck the predicate itself, so a selection without layers is skipped
		// here.
		if(layers.Any())
		{
			HistoryCommandBuilder.Current.MergeLayers(layers);
		}
	}
}
