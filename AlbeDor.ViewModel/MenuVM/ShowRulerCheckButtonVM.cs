/*
 * Adds ruler visibility to a gizmo check button. After the base handling of the manipulation type,
 * the engine's ruler is shown or hidden to match IsChecked.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.MenuVM
{
    public class ShowRulerCheckButtonVM : GizmoCheckButtonVM
    {
        private readonly SceneManager _sceneManager;

        public ShowRulerCheckButtonVM(SceneManager sceneManager, Room room, string caption, MainToolbarIcons icon, ManipulationTypes value) : base(room, caption, icon, value)
        {
            _sceneManager = sceneManager;
        }

        protected override void GizmoTypeChanged(object obj)
        {
            base.GizmoTypeChanged(obj);
            _sceneManager.Engine.SetShowRuler(IsChecked);
        }
    }
}
