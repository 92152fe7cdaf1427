/*
 * Toggles the visibility of one object and of everything GetAllLCObjects returns for it, ignoring
 * the base Show flag.
 */
using AlbeDor.Model.Entities.Base;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class ShowObjectCmd : ShowCmd
    {
        LCLayeredObject _obj;

        public ShowObjectCmd(LCLayeredObject o) : base(false)
        {
            _obj = o;
        }

        public override void Execute(object parameter)
        {
            // The direction comes from the object's current state: a visible object hides all
            // collected objects, and a hidden one shows them.
            var visible = !_obj.IsVisible;
            var map = GetEntities().ToDictionary(a => a, _ => visible);
            Execute(map);
        }

        protected override List<LCLayeredObject> GetEntities()
        {
            return _obj.GetAllLCObjects<LCLayeredObject>();
        }
    }
}
