/*
 * Moves the selected scene objects into whichever layer is active at the moment the command runs,
 * reusing the base class's layer-taking Execute and its enable predicate.
 */
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;

namespace AlbeDor.ViewModel.Commands
{
    class AddToActiveLayer : AddToLayerCmd
    {
        private readonly ILayerManager _layerManager;

        public AddToActiveLayer(ISelection selection, ILayerManager layerManager) : base(selection)
        {
            _layerManager = layerManager;
        }

        public override void Execute(object parameter)
        {
            Execute(_layerManager.ActiveLayer);
        }

    }
}
