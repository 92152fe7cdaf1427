/*
 * Freezes or unfreezes every LCLayeredObject that the scene manager reports as a primitive, in the
 * direction given at construction; the base class builds the map and records it.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;

namespace AlbeDor.ViewModel.Commands;

internal class FreezeAllCmd : FreezeCmd
{
	private SceneManager _logicalTree;

	public FreezeAllCmd(SceneManager logicalTree, bool freeze) : base(freeze)
	{
		_logicalTree = logicalTree;
	}

	protected override List<LCLayeredObject> GetEntities()
	{
		return _logicalTree.GetPrimitives<LCLayeredObject>().ToList();
	}
}
