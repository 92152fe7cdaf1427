/*
 * Moves the selection up one level: each selected object is replaced by its parent, which the
 * scene manager looks up by id.
 */
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System.Linq;

namespace AlbeDor.ViewModel.Commands
{
    class SelectParentCmd : CustomCommand
    {
        private readonly ISelection _selection;
        private readonly SceneManager _logicalTree;

        public SelectParentCmd(ISelection selection, SceneManager logicalTree)
        {
            _selection = selection;
            _logicalTree = logicalTree;
            // Enabled when at least one selected object has a parent id above zero.
            Predicate = _ => _selection.Objects.Any(b => b.ParentId > 0);
        }

        public override void Execute(object parameter)
        {
            // Objects with ParentId 0 or below contribute their own id, so they stay selected.
            // Distinct merges siblings: two children of parent 7 yield the single id 7.
            var ids = _selection.Objects.Select(a => a.ParentId > 0 ? a.ParentId : a.Id).Distinct();
            var parents = _logicalTree.GetLcObjectsById(ids.ToList());
            HistoryCommandBuilder.Current.SelectObjects(parents, false);
        }
    }
}
