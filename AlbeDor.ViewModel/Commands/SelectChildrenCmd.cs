/*
 * A command that selects the direct children of selected scene entities together with the
 * instances of selected clusters. The predicate set in the constructor decides whether it is
 * enabled. Execute gathers both kinds into one list and hands it to the history command builder.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class SelectChildrenCmd : CustomCommand
    {
        private readonly ISelection _selection;

        public SelectChildrenCmd(ISelection selection)
        {
            _selection = selection;
            Predicate = _ => CanExecute();
        }

        public override void Execute(object parameter)
        {
            var children = new List<Model.Entities.Base.LCObject>();
            children.AddRange(_selection.Objects.OfType<LCSceneEntity>().SelectMany(x => x.Children));
            children.AddRange(_selection.Objects.OfType<LCBaseCluster>().SelectMany(x => x.GetInstances()));

            HistoryCommandBuilder.Current.SelectObjects(children, false);
        }

        private bool CanExecute()
        {
            // Enabled only if some selected entity that is neither always-fixed nor fixed has
            // children, or some unfixed cluster has instances. Execute does not repeat these fixed
            // checks, so fixed objects still contribute their children once the command runs.
            return _selection.Objects.OfType<LCSceneEntity>().Where(x => !x.IsAlwaysFixed && !x.IsFixed).Any(x => x.Children.Any())
                || _selection.Objects.OfType<LCBaseCluster>().Where(x => !x.IsFixed).Any(x => x.GetInstances().Any());
        }
    }
}
