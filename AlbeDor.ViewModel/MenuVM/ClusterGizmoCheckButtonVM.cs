/*
 * Gizmo toggle that, when a single object whose parent is a cluster is selected, applies the
 * manipulation type to that cluster instead of to the object.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Enums;
using AlbeDor.ViewModel.Enums;
using AlbeDor.UI.Strings;
using AlbeDor.Model.Services.CommandBuilder;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ClusterGizmoCheckButtonVM: GizmoCheckButtonVM
    {
        private readonly ISelection _selection;
        public ClusterGizmoCheckButtonVM(ISelection selection, Room room, string caption, MainToolbarIcons icon, ManipulationTypes value)
            : base(room, caption, icon, value)
        {
            _selection = selection;
        }

        protected override void GizmoTypeChanged(object obj)
        {
            // Unchecking sends None, which clears the manipulation type rather than picking
            // another one.
            var type = IsChecked ? ManipulationType : ManipulationTypes.None;

            if (_selection.Type == SelectionType.SingleInstance)
            {
                var singleObject = _selection.GetSingleObject<LCSceneObject>();
                    // A single selected object with no cluster parent makes the click do nothing.
                    if (singleObject?.Parent is not LCBaseCluster cluster)
                        return;

                // The container groups the selection change and the type change into one history
                // entry named Cmd_ChangeManipulationType.
                HistoryCommandBuilder.Current.OpenContainer();
                HistoryCommandBuilder.Current.SelectObjects(new LCBaseCluster[] { cluster });
                HistoryCommandBuilder.Current.ChangeManipulationType(type, Analyzer, State);
                HistoryCommandBuilder.Current.CloseContainer(Resources.Cmd_ChangeManipulationType, true, true);
            }
            else
            {
                // Any other selection type behaves like the base gizmo button.
                HistoryCommandBuilder.Current.ChangeManipulationType(type, Analyzer, State);
            }
        }

    }
}
