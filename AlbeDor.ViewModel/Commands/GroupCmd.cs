/*
 * Groups the selection's transformation objects around the selection centre as one history action.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands;

internal class GroupCmd : CustomCommand
{
    private readonly ISelection _selection;

    public GroupCmd(ISelection selection)
    {
        _selection = selection;
        Predicate = new(_ => CanExecute());
    }
    public override void Execute(object parameter)
    {
        HistoryCommandBuilder.Current.GroupSceneObjects(_selection.TransformationObjects, _selection.GetCenter());
    }

    private bool CanExecute()
    {
        // The command is enabled only when every selected object is a scene entity, at least one
        // is selected, and none is locked. A mixed selection, an empty selection or a locked
        // entity disables it.
        if (_selection.Objects.All(x => x is LCSceneEntity) == false)
        {
            return false;
        }
        List<LCSceneEntity> objects = _selection.Objects.OfType<LCSceneEntity>().ToList();
        return objects.Any() ? objects.All(x => x.IsLocked == false) : false;
    }
}
