/*
 * Ungroups the scene entities among the selection's transformation objects through the history
 * command builder.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class UnGroupCmd : CustomCommand
    {
        private readonly ISelection _selection;

        public UnGroupCmd(ISelection selection)
        {
            _selection = selection;
            Predicate = _ => CanExecute();
        }

        public override void Execute(object parameter)
        {
            HistoryCommandBuilder.Current.UnGroupSceneObjects(_selection.TransformationObjects.OfType<LCSceneEntity>().ToList());
        }

        private bool CanExecute()
        {
            // Every transformation object must be a scene entity that is not always-fixed, has
            // children and does not sit directly under a cluster. One failing object disables the
            // command. The empty case is rejected separately because All returns true on an empty
            // set.
            if (_selection.TransformationObjects.Any())
            {
                return _selection.TransformationObjects.All(x => (x is LCSceneEntity a) && !a.IsAlwaysFixed && !(a.Parent is LCBaseCluster) && a.Children.Any());
            }
            return false;
        }
    }
}
