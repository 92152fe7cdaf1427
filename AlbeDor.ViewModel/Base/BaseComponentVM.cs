/*
 * Base for scene overlay components: Show and Hide toggle the engine component stored by a
 * subclass and track visibility, while three flags set by subclasses (mouse, controls, room state)
 * tell the host which notifications to forward to the empty virtual handlers.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL;

namespace AlbeDor.ViewModel.Base
{
    public abstract class BaseComponentVM : IComponentVM
    {
        protected VclComponent _component = null;

        public bool IsVisible { get; private set; } = false;
        public bool IsMouseNeeded { get; protected set; } = false;
        public bool IsControlsNeeded { get; protected set; } = false;
        public bool IsRoomStateNeeded { get; protected set; } = false;

        public virtual void OnMouseEvent(InputEventsArgs me)
        {
        }

        public virtual void OnControlsEvent(InputEvent ie)
        {
        }

        public virtual void OnRoomStateChanged(ManipulationTypes mtp, bool isPivotSelected)
        {
        }


        public virtual void Show()
        {
            // Subclasses that never assign a component still get IsVisible updated.
            if (_component != null)
                _component.Visible = true;
            IsVisible = true;
        }

        public virtual void Hide()
        {
            if (_component != null)
                _component.Visible = false;
            IsVisible = false;
        }
	}
}
