/*
 * Freezes or unfreezes every primitive layered object in the scene that is not among the selected
 * objects, leaving the selected ones as they are.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;

namespace AlbeDor.ViewModel.Commands;

internal class FreezeUnselectionCmd : FreezeCmd
{
	private SceneManager _logicalTree;
	private ISelection _selection;

	public FreezeUnselectionCmd(ISelection selection, SceneManager logicalTree, bool freeze) : base(freeze)
	{
		_logicalTree = logicalTree;
		_selection = selection;
	}

	protected override List<LCLayeredObject> GetEntities()
	{
		// Except also drops duplicates, so each object appears only once, as the base's
		// ToDictionary requires.
		return _logicalTree.GetPrimitives<LCLayeredObject>().Except(_selection.Objects.OfType<LCLayeredObject>()).ToList();
	}
}
