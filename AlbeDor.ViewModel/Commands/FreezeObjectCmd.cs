/*
 * Toggles freeze for one layered object and everything GetAllLCObjects returns for it; the value
 * passed to the base constructor is not used.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;

namespace AlbeDor.ViewModel.Commands;

internal class FreezeObjectCmd : FreezeCmd
{
	private readonly LCLayeredObject _obj;

	public FreezeObjectCmd(LCLayeredObject o) : base(false)
	{
		_obj = o;
	}

	public override void Execute(object parameter)
	{
		// The direction comes from the object's current IsLocked: a locked object yields false and
		// an unlocked one yields true, and that one value is applied to every returned object.
		bool freeze = _obj.IsLocked == false;
		Dictionary<LCLayeredObject, bool> map = GetEntities().ToDictionary(a => a, _ => freeze);
		Execute(map);
	}

	protected override List<LCLayeredObject> GetEntities()
	{
		return _obj.GetAllLCObjects<LCLayeredObject>();
	}
}
