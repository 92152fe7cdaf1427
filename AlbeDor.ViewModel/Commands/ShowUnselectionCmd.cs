/*
 * Applies the flag to every scene object that is neither a selected layered object nor a
 * descendant of one, so the selection can be hidden from or shown apart from the rest.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Tools;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class ShowUnselectionCmd : ShowCmd
    {
        Model.LT.SceneManager _logicalTree;
        ISelection _selection;

        /// <summary>
        /// The freeze argument becomes the base Show flag.
        /// </summary>
        public ShowUnselectionCmd(ISelection selection, Model.LT.SceneManager logicalTree, bool freeze) : base(freeze)
        {
            _logicalTree = logicalTree;
            _selection = selection;
        }

        protected override List<LCLayeredObject> GetEntities()
        {
            var primitives = _logicalTree.GetPrimitives<LCSceneObject>();

            var list = _selection.Objects.OfType<LCLayeredObject>().ToList();
            list.AddRange(list.SelectMany(x => x.GetAllChildren<LCLayeredObject>()).ToList());

            // Except also drops duplicates, which keeps the base dictionary free of repeated keys.
            return primitives.Except(list).ToList();
        }
    }
}
