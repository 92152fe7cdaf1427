/*
 * Modal window view model that turns view-driven flags into calls: a change of IsContentRendered
 * to true calls ViewLoaded, and changes of IsVisible call Activate or Deactivate, which subclasses
 * must implement.
 */
using System;

namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// Passes object for both base type arguments, so Model and the action parameter are plain
    /// objects.
    /// </summary>
    public abstract class BaseModalWindowVM<T, V> : BaseActionViewModel<object, object>
    {
        private bool _isContentRendered;
        private bool _isVisible;

        public BaseModalWindowVM(object model, Action<object> action) : base(model, action)
        {
        }

        public bool IsContentRendered
        {
            get => _isContentRendered;
            set
            {
                // Setting true again has no effect, so ViewLoaded runs once per false-to-true
                // change.
                if (_isContentRendered == value)
                    return;
                _isContentRendered = value;
                if (_isContentRendered)
                {
                    ViewLoaded();
                }
            }
        }
        
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                if (_isVisible)
                {
                    Activate();
                }
                else
                {
                    Deactivate();
                }
            }
        }

        public abstract void Deactivate();
        public abstract void Activate();

        public virtual void ViewLoaded()
        {
        }
    }
}
