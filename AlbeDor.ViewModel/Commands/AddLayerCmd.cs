/*
 * Creates a new layer, registers it with the scene manager and gives it a generated name. It then
 * records adding the layer, making it active and, when there is a selection, moving the selected
 * transformation objects into it. All of these steps sit in one history container, so they undo
 * together.
 */
using System.Linq;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands
{
    class AddLayerCmd : CustomCommand
    {
        private readonly ISelection _selection;
        private readonly SceneManager _logicalTree;

        public AddLayerCmd(ISelection selection, SceneManager logicalTree)
        {
            _selection = selection;
            _logicalTree = logicalTree;
        }

        public override void Execute(object parameter)
        {
            // The layer is registered and named before any history step, so every recorded step
            // refers to an already named object.
            var newLayer = new Layer();
            _logicalTree.RegisterObject(newLayer);
            newLayer.Name = _logicalTree.GetNewName(nameof(Layer));

            HistoryCommandBuilder.Current.OpenContainer();
            HistoryCommandBuilder.Current.AddLayer(newLayer);
            HistoryCommandBuilder.Current.SetLayerAsActive(newLayer);
            // The move step is skipped when nothing is selected, so no empty move is recorded.
            if (_selection.TransformationObjects.Any())
            {
                HistoryCommandBuilder.Current.AddSceneObjectsToLayer(newLayer, _selection.TransformationObjects);
            }
            HistoryCommandBuilder.Current.CloseContainer();
        }
        
    }
}
