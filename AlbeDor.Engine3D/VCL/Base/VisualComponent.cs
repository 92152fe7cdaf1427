/*
 * Base for drawable components that can also take input. Setting Visible shows or hides every
 * entity from GetItems and raises VisualStateChanged. SetViewport stores the viewport and calls
 * the subclass's UpdateByViewportChanged, which is expected to rebuild and raise ViewportChanged.
 * Subclasses use the stored viewport to size things on screen through GetScreenScale.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Interfaces;

namespace AlbeDor.Engine3D.VCL.Base
{
    public abstract class VisualComponent : Entity, IVisualComponent, IEngineComponent
    {
        protected Vector3 ScreenScale = Vector3.One;
        protected ViewPort Viewport;
        
        /// <summary>
        /// This is an event for updating the visual for changes in the visual component itself
        /// </summary>
        public event EventHandler VisualStateChanged;

        /// <summary>
        /// This is an event for updating the visual for changes in viewport
        /// </summary>
        public event EventHandler ViewportChanged;
        
        private bool _visible;
        /// <summary>
        /// Show or Hide runs on every assignment, even when the value does not change, and each
        /// call raises VisualStateChanged.
        /// </summary>
        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                if (_visible)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }

        protected void Show()
        {
            foreach (var item in GetItems())
            {
                item.ShowAllInstances();
            }
            
            OnVisualStateChanged();
        }

        protected void Hide()
        {
            foreach (var item in GetItems())
            {
                item.HideAllInstances();
            }
            
            OnVisualStateChanged();
        }

        public virtual void SetParameters(VisualComponentArgs vcArgs)
        {
        }

        public abstract VCLAlpha Alpha { get; }

        public abstract IEnumerable<Entity> GetItems();
        public abstract void Update();
        protected abstract void UpdateByViewportChanged();

        /// <summary>
        /// The viewport is stored before the subclass hook runs, so the hook can already use it.
        /// </summary>
        public void SetViewport(ViewPort viewport)
        {
            Viewport = viewport;
            UpdateByViewportChanged();
        }
        
        protected void OnVisualStateChanged() => VisualStateChanged?.Invoke(this, EventArgs.Empty);

        protected void OnViewportChanged() => ViewportChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Returns false by default, which means the component did not handle the event.
        /// </summary>
        public virtual bool OnInputEvent(InputEventsArgs args) => false;

        public virtual bool IsPicked() => false;

        protected void UpdateScreenScale(Vector3 position)
        {
            ScreenScale = GetScreenScale(position);
        }

        /// <summary>
        /// Without a viewport the scale is one. Otherwise the viewport's single scale factor at
        /// that position is applied equally on all three axes.
        /// </summary>
        protected Vector3 GetScreenScale(Vector3 position)
        {
            if (Viewport == null)
            {
                return Vector3.One;
            }

            return new Vector3(Viewport.GetScreenScale(position));
        }
    }

    public abstract class VisualComponentArgs
    {
    }
}
