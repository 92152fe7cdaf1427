/*
 * Freezes or unfreezes the selection together with the objects below it, and is enabled only while
 * every selected layered object has its lock feature enabled.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Tools;

namespace AlbeDor.ViewModel.Commands;

internal class FreezeSelectionCmd : FreezeCmd
{
	private readonly ISelection _selection;

	public FreezeSelectionCmd(ISelection selection, bool freeze) : base(freeze)
	{
		_selection = selection;
		// All returns true on an empty sequence, so a selection with no layered objects leaves the
		// command enabled.
		Predicate = new (_ => _selection.Objects.OfType<LCLayeredObject>().All(y => y.IsLockFeatureEnabled));
	}

	protected override List<LCLayeredObject> GetEntities()
	{
		List<LCLayeredObject> objs = _selection.Objects.OfType<LCLayeredObject>().ToList();
		List<LCLayeredObject> children = objs.SelectMany(a => a.GetAllChildren<LCLayeredObject>()).ToList();
		children.AddRange(objs);
		// Each selected layer contributes its instances and itself, so freezing a layer also
		// freezes its instances.
		List<Layer> layers = _selection.Objects.OfType<Layer>().ToList();
		children.AddRange(layers.SelectMany(a => a.Instances));
		children.AddRange(layers);
		// Distinct keeps the base's ToDictionary from throwing when an object is reached twice,
		// for example a selected object that is also a child of another selected object.
		return children.Distinct().ToList();
	}
}
