/*
 * Connects a host window to the scene manager's 3D engine. Once the view supplies a non-zero
 * window handle, Initialize binds the engine to it, sets IsEngineInitialized and raises
 * EngineInitialized. Activate and Deactivate start and stop the engine; Deactivate with clear also
 * empties the scene, so the next Initialize binds again. Mouse commands fill one reused
 * InputEventsArgs, which goes to the engine and then to the overridable OnMouseEvent hook.
 * IsLoading and LoadingMessage tell the view whether the engine is usable.
 */
using AlbeDor.CommonEntities.Input;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Utils;
using AlbeDor.Model.LT;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Forms;
using System.Windows.Input;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.ViewModel.Controls
{
    public class PrimitiveGraphicViewModel : Notifier
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly SceneManager _sceneManager;
        private readonly InputEventsArgs _inputEventArgs;
        private bool _isLoading;
        private bool _specialMouseModeOn;
        private string _loadingMessage;
        private IntPtr _intPtr;
        private Vector2 _size;

        public event EventHandler EngineInitialized;

        public bool FclVisibility => false;
        public PrimitiveGraphicViewModel(SceneManager sceneManager)
        {
            _sceneManager = sceneManager;
            _inputEventArgs = new InputEventsArgs();
            SpecialMouseModeOn = false;
        }
        public bool ViewLoaded { get; set; }

        public System.Windows.Forms.Cursor CustomCursor { get; set; }

        public bool SpecialMouseModeOn
        {
            get
            {
                return _specialMouseModeOn;
            }
            set
            {
                if(_specialMouseModeOn != value)
                {
                    _specialMouseModeOn = value;
                    NotifyPropertyChanged(nameof(SpecialMouseModeOn));
                }
            }
        }

        public List<BaseButtonVM> ContextMenuItems { get; set; }
        public IntPtr IntPtr
        {
            get
            {
                return _intPtr;
            }
            set
            {
                // Zero is ignored, so once a handle is set it cannot be cleared. Initialize does
                // nothing until a real handle arrives.
                if(value == IntPtr.Zero)
                    return;
                _intPtr = value;
            }
        }

        public bool IsEngineInitialized { get; private set; }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                // While the engine is not initialized the value is forced to true, so setting
                // false before Initialize succeeds still leaves IsLoading true. Any true result
                // also resets the message to the loading text.
                _isLoading = !IsEngineInitialized || value;
                if(_isLoading)
                    LoadingMessage = UI.Strings.Resources.Loading;
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }

        public string LoadingMessage
        {
            get
            {
                return _loadingMessage;
            }
            set
            {
                _loadingMessage = value;
                NotifyPropertyChanged(nameof(LoadingMessage));
            }
        }

        public Vector2 Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                // Floats are truncated: a size of 800.7 by 600.2 resizes the engine to 800 by 600.
                // The resize is sent on every set, whatever the engine state.
                _sceneManager.ResizeEngine((int)_size.X, (int)_size.Y);
            }
        }

        public ICommand MouseEventCommand => new RelayCommand(MouseEvent);
        public void Initialize()
        {
            if(!IsEngineInitialized && IntPtr != IntPtr.Zero)
            {
                bool result = EngineInit();                
                if(result)
                    IsEngineInitialized = true;
            }
        }

        public void Activate()
        {
            _sceneManager.StartEngine();
            // The stored size is sent again after starting, so the engine starts with the last
            // size the view reported.
            _sceneManager.ResizeEngine((int)_size.X, (int)_size.Y);
        }

        public void Deactivate(bool clear)
        {
            _sceneManager.StopEngine();
            if(clear)
            {
                _sceneManager.RemoveAllObjects();
                _sceneManager.Engine.Clear();
                // Cleared so that the next Initialize calls EngineInit again and rebinds the
                // handle still kept in IntPtr.
                IsEngineInitialized = false;
            }
        }

        protected virtual void OnMouseEvent(InputEventsArgs args) 
        {
            
        }
        #region Mouse Events
        void MouseEvent(object obj)
        {
            if(obj is not MouseEventParameters eventArgs) return;
            var mouseInput = new InputEvent(eventArgs.EventType, eventArgs.Down);
            var pos = eventArgs.MousePosition;
            int delta = eventArgs.Wheel;
            // The same args object is used for every event, so handlers should read it during the
            // call rather than keep it.
            _inputEventArgs.FromMouse(mouseInput, pos, delta);
            // The engine gets the event first and the subclass hook second, so an override sees
            // the event after the engine has handled it.
            _sceneManager.Engine.OnInputEvent(_inputEventArgs);
            OnMouseEvent(_inputEventArgs);
        }
        #endregion
        #region RelayCommands
        bool EngineInit()
        {
            _logger.Info($"PrimitiveGraphicViewModel starting createrendering context. Hwnd={IntPtr}");
            if(!_sceneManager.Engine.SetWindow(IntPtr, out string _))
            {
                // IsLoading stays true here because the engine is not initialized. The failure
                // text is set afterwards because that setter would otherwise replace it with the
                // loading text.
                IsLoading = false;
                LoadingMessage = UI.Strings.Resources.NotInitialized3D;
                return false;
            }   
            IsEngineInitialized = true;
            EngineInitialized?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public RelayCommand OnPaintCommand => new RelayCommand(_=> OnPaint());
        void OnPaint()
        {
            _sceneManager.Engine.WindowPainted();
        }
        #endregion
    }
}
