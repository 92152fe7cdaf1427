/*
 * Applies the visibility flag to the whole scene. Showing collects every layered primitive, while
 * hiding collects only layered objects that are also scene objects.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Services;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class ShowAllCmd : ShowCmd
    {
        SceneManager _logicalTree;

        public ShowAllCmd(SceneManager logicalTree, bool show) : base(show)
        {
            _logicalTree = logicalTree;
        }

        protected override List<LCLayeredObject> GetEntities()
        {
            if (Show)
            {
                return _logicalTree.GetPrimitives<LCLayeredObject>().ToList();
            }
            else
            {
                // Layered primitives that are not scene objects are left out of this map, so
                // hiding does not change them.
                return _logicalTree.GetPrimitives<LCSceneObject>().OfType<LCLayeredObject>().ToList();
            }
        }

    }
}
