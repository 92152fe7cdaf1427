/*
 * Wraps a camera for selection lists, exposing its name and the camera itself; a parameterless
 * instance carries only a locally set name and is marked not selectable, which is how Empty is
 * built.
 */
using System;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Render
{
    public class CameraVM : Notifier
    {
        public CameraVM()
        {
            
        }

        public CameraVM(Camera camera)
        {
            _camera = camera ?? throw new ArgumentNullException(nameof(camera));
            IsSelectable = true;
        }

        public bool IsSelectable { get; private set; }

        private Camera _camera;

        private string _name;
        public string Name
        {
            get
            {
                if(_camera != null)
                {
                    return _camera.Name;
                }
                return _name;
            }
            private set
            {
                _name = value;
            }
        }

        public Camera Value => _camera;

        /// <summary>
        /// Each access builds a new instance, so two Empty values are never reference-equal.
        /// </summary>
        public static CameraVM Empty => new CameraVM() { Name = "Empty", IsSelectable = false };
    }
}
