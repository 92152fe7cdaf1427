/*
 * Applies the Show flag to the selected layered objects and all of their layered descendants.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Tools;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class ShowSelectionCmd : ShowCmd
    {
        readonly ISelection _selection;

        public ShowSelectionCmd(ISelection selection, bool show) : base(show)
        {
            _selection = selection;
            // Enabled only if every selected layered object allows visibility changes. With no
            // such object selected, All returns true.
            Predicate = _ => _selection.Objects.OfType<LCLayeredObject>().All(y => y.IsVisibleFeatureEnabled);
        }

        protected override List<LCLayeredObject> GetEntities()
        {
            var primitives = _selection.Objects.OfType<LCLayeredObject>().ToList();
            var list = primitives.SelectMany(a => a.GetAllChildren<LCLayeredObject>()).ToList();
            list.AddRange(primitives);
            // The selected objects end up in the list twice, and Union removes the duplicates, so
            // the base dictionary gets each object once.
            return list.Union(primitives).ToList();
        }

    }
}
