/*
 * Makes the one selected layer the active layer through the history command builder.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class SetLayerAsActiveCmd : CustomCommand
    {
        private readonly ISelection _selection;

        public SetLayerAsActiveCmd(ISelection selection)
        {
            _selection = selection;
            Predicate = _ => CanExecute();
        }

        public override void Execute(object parameter)
        {
            // Single is valid because the predicate requires exactly one layer among the selected
            // objects. Selected objects of other types are ignored.
            var layer = _selection.Objects.OfType<Layer>().Single();
            HistoryCommandBuilder.Current.SetLayerAsActive(layer);
        }

        private bool CanExecute()
        {
            var layers = _selection.Objects.OfType<Layer>();
            // Disabled when that layer is already active, or when zero or several layers are
            // selected.
            return layers.Count() == 1 && layers.All(a => !a.IsActive);
        }
    }
}
