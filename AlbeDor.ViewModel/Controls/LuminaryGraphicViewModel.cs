/*
 * Extends the 3D view model with luminaire attachment. The lamp being attached is stored in the
 * scene manager's AttachObject, and setting it shows or hides an attach component. While that
 * component is visible it receives the mouse input.
 */
using AlbeDor.CommonEntities.Input;
using AlbeDor.ViewModel.Blocks.Components;
using System;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;

namespace AlbeDor.ViewModel.Controls
{
    public class LuminaryGraphicViewModel : PrimitiveGraphicViewModel
    {
        private readonly LuminaryAttachComponentVM _attachComponentVM;
        private readonly SceneManager _logicalTree;

        public event EventHandler LeftMouseClick;

        public LuminaryGraphicViewModel(SceneManager logicalTree, IProjectManager projectManager) : base(logicalTree)
        {
            _logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));
            _attachComponentVM = new LuminaryAttachComponentVM(logicalTree, projectManager, false);
            _attachComponentVM.Init();
        }

        public LCLamp Lamp
        {
            get
            {
                return _logicalTree.AttachObject as LCLamp;
            }
            set
            {
                // The scene manager holds the value and the getter reads it back from there. An
                // object that is not an LCLamp is still stored, and the getter returns it as null.
                _logicalTree.AttachObject = value;
                if(_logicalTree.AttachObject == null)
                {
                    _attachComponentVM.Hide();
                    _attachComponentVM.Deactivate();
                }
                else
                {
                    _attachComponentVM.Show();
                }
            }
        }

        protected override void OnMouseEvent(InputEventsArgs args)
        {
            // This runs after the base class has passed the event to the engine. While attaching,
            // mouse events go to the component and LeftMouseClick is not raised.
            if (_attachComponentVM.IsVisible)
            {
                _attachComponentVM.OnMouseEvent(args);
            }
            else if (args.Type == InputEventType.LeftButton && args.Down)
            {
                LeftMouseClick?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
