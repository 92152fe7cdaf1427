/*
 * Base for commands that set the freeze flag on a set of layered objects inside one history
 * container. Subclasses supply the objects through GetEntities, and Execute pairs each object with
 * the freeze value given at construction.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands;

internal abstract class FreezeCmd : CustomCommand
{
	private readonly bool _freeze;

	protected abstract List<LCLayeredObject> GetEntities();

	public FreezeCmd(bool freeze)
	{
		_freeze = freeze;
	}

	public override void Execute(object parameter)
	{
		// ToDictionary throws on a duplicate key, so GetEntities must return each object at most
		// once.
		Dictionary<LCLayeredObject, bool> map = GetEntities().ToDictionary(a => a, _ => _freeze);
		Execute(map);
	}

	protected void Execute(Dictionary<LCLayeredObject, bool> map)
	{
		// An empty map records nothing, so no empty container enters the history.
		if(map.Any())
		{
			HistoryCommandBuilder.Current.OpenContainer();
			HistoryCommandBuilder.Current.SetFreeze(map);
			HistoryCommandBuilder.Current.CloseContainer();
		}
	}
}
