using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;

namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// A tool shown over the 3D view: it says which input it wants and is shown or hidden as a
    /// whole (see BaseComponentVM).
    /// </summary>
    public interface IComponentVM
    {
        bool IsVisible { get; }
        bool IsMouseNeeded { get; }
        bool IsControlsNeeded { get; }
        bool IsRoomStateNeeded { get; }

        void OnMouseEvent(InputEventsArgs me);

        void OnControlsEvent(InputEvent ie);

        void OnRoomStateChanged(ManipulationTypes mtp, bool isPivotSelected);

        void Show();

        void Hide();
    }
}
