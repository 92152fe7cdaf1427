/*
 * Moves the selected scene objects into a layer: either one fixed at construction, or one that a
 * subclass supplies through the protected Execute(Layer).
 */
using System.Linq;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands
{
    class AddToLayerCmd : CustomCommand
    {
        private readonly ISelection _selection;
        private readonly Layer _layer;

        protected AddToLayerCmd(ISelection selection)
        {
            _selection = selection;
            // The command is enabled only while the selection holds at least one LCSceneObject;
            // any other objects in the selection are ignored.
            Predicate = (_) => _selection.Objects.OfType<LCSceneObject>().Any();
        }

        public AddToLayerCmd(Layer layer, ISelection selection) : this(selection)
        {
            _layer = layer;
        }

        public override void Execute(object parameter)
        {
            Execute(_layer);
        }

        protected void Execute(Layer layer)
        {
            // The list is built once, so the emptiness check and the history step see the same
            // objects; when there are none, nothing is recorded.
            var sceneObjects = _selection.Objects.OfType<LCSceneObject>().ToList();

            if (sceneObjects.Any())
            {
                HistoryCommandBuilder.Current.AddSceneObjectsToLayer(layer, sceneObjects);
            }
        }
    }
}
