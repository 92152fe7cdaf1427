/*
 * Selects every layered object among the instances of a single selected layer, together with the
 * layer itself, through the history command builder.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class SelectLayerInstancesCmd : CustomCommand
    {
        private readonly ISelection _selection;

        public SelectLayerInstancesCmd(ISelection selection)
        {
            _selection = selection;
            Predicate = _ => CanExecute();
        }

        public override void Execute(object parameter)
        {
            // Execute re-checks the predicate, so Single below runs only when exactly one object
            // is selected and it is a Layer.
            if (CanExecute())
            {
                var layer = _selection.Objects.Single() as Layer;
                if (layer != null)
                {
                    var objs = layer.Instances.OfType<LCLayeredObject>().ToList();
                    // The layer is added after its instances so that it is selected along with
                    // them.
                    objs.Add(layer);
                    HistoryCommandBuilder.Current.SelectObjects(objs, false);
                }
            }
        }

        private bool CanExecute()
        {
            return _selection.Objects.Count == 1 && _selection.Objects.FirstOrDefault() is Layer;
        }
    }
}
