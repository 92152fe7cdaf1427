/*
 * Removes each non-default layer that has no instances, inside one history container. The command
 * requires some layer to be selected, but the layers it removes come from the layer manager rather
 * than from the selection.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands;

internal class RemoveEmptyLayersCmd : CustomCommand
{
	private readonly ILayerManager _manager;

	public RemoveEmptyLayersCmd(ILayerManager manager, ISelection selection)
	{
		_manager = manager;
		Predicate = new (_ => selection.Objects.OfType<Layer>().Any() &&
			manager.Layers.Any(l => l.IsDefault == false && l.Instances.Any() == false));
	}

	public override void Execute(object parameter)
	{
		// Uses the same filter as the predicate, evaluated again at execution so that it matches
		// the current layers.
		List<Layer> removableLayers = _manager.Layers.Where(l => l.IsDefault == false && l.Instances.Any() == false).
			ToList();
		if(removableLayers.Any())
		{
			HistoryCommandBuilder.Current.OpenContainer();
			// The container groups the separate per-layer removals into one history entry.
			removableLayers.ForEach(l => HistoryCommandBuilder.Current.RemoveLayer(l));
			HistoryCommandBuilder.Current.CloseContainer();
		}
	}
}
