/*
 * Opens or closes a set of selected scene objects in one history action. The direction is fixed at
 * construction by isOpen. Candidates are the selected scene entities that have children and are
 * not always fixed, plus every selected cluster. The command is enabled only when some candidate's
 * IsFixed differs from isOpen; for example, with isOpen true it needs a candidate whose IsFixed is
 * false. Execute maps each candidate to isOpen and passes that map to the history builder.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands;

internal class FixedGeometryCmd : CustomCommand {
    private readonly ISelection _selection;
    private readonly bool _isOpen;

    public FixedGeometryCmd(ISelection selection, bool isOpen)
    {
        _selection = selection;
        _isOpen = isOpen;
        Predicate = new (_ => CanExecute(isOpen));
    }
    public override void Execute(object parameter)
    {
        Dictionary<LCSceneObject, bool> map = GetCanOpenCloseGeometryObjects().ToList().ToDictionary(a => a, _ => _isOpen);
        HistoryCommandBuilder.Current.OpenCloseSceneObjectsCmd(map);
    }

    private bool CanExecute(bool isOpen)
    {
        List<LCSceneObject> objects = GetCanOpenCloseGeometryObjects();
        return objects.Any() && objects.Any(a => a.IsFixed != isOpen);
    }

    private List<LCSceneObject> GetCanOpenCloseGeometryObjects()
    {
        return _selection.TransformationObjects.OfType<LCSceneEntity>().Where(a => !a.IsAlwaysFixed && a.Children.Any()).Union(_selection.TransformationObjects.OfType<LCBaseCluster>().Cast<LCSceneObject>()).ToList();
    }
}
