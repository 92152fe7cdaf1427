using System.Numerics;
using AlbeDor.Engine3D.CameraManagement.Settings;

namespace AlbeDor.Engine3D.CameraManagement.Layouts
{
    /// <summary>
    /// This class holds all Viewports that are use in the layout
    /// </summary>
    public abstract class BaseLayout
    {
        /// <summary>
        /// The list index of each viewport has to equal its id, since GetViewport and
        /// SetActiveViewport index the list by id.
        /// </summary>
        protected List<ViewPort> _viewports;
        protected Vector2 _windowSize;

        protected ViewPort _currentViewport;
        protected ViewPort _activeViewport;
        protected bool _activeViewportMaximized;

        private readonly CameraFeatures _cameraFeatures;
        private readonly LayoutSettings _viewportLayout;

        public abstract void RestoreDefaultSettings();

        /// <summary>
        /// Subscribes to the layout settings events, so this object stays reachable through
        /// viewportLayout for as long as that object lives.
        /// </summary>
        public BaseLayout(CameraFeatures cameraFeatures, LayoutSettings viewportLayout)
        {
            _viewports = new List<ViewPort>();
            _cameraFeatures = cameraFeatures;
            _viewportLayout = viewportLayout;
            _currentViewport = null;
            _activeViewport = null;
            _activeViewportMaximized = false;
            _viewportLayout.UpdateLayoutSettings += OnUpdateLayoutSettings;
            _viewportLayout.SettingsLoaded += OnSettingsLoaded;
        }

        /// <summary>
        /// Restore the viewport sizes as seen on the original layout
        /// </summary>
        public virtual void Restore()
        {
            _activeViewportMaximized = false;
        }

        /// <summary>
        /// Find out if the active viewport is maximized
        /// </summary>
        /// <returns></returns>
        public bool IsActiveViewportMaximized()
        {
            return _activeViewportMaximized;
        }

        /// <summary>
        /// Make the active viewport window as large as the main window
        /// </summary>
        public void MaximizeActiveViewport()
        {
            if (_activeViewport == null)
            {
                return;
            }

            // All panes are hidden first, and then only the active one is enlarged to the whole
            // window and shown.
            Hide();
            _activeViewport.Maximize(_windowSize);
            _activeViewport.Show();
            _activeViewportMaximized = true;
        }

        /// <summary>
        /// The size is stored before the panes are refitted because Restore and
        /// MaximizeActiveViewport both read _windowSize.
        /// </summary>
        public void Resize(Vector2 windowSize)
        {
            _windowSize = windowSize;

            //Update all viewports with the new window size
            foreach (var viewport in _viewports)
            {
                viewport.Update(windowSize);
            }

            //Maximize or restore the active viewport depending on the state we had before resizing the window
            if (IsActiveViewportMaximized())
            {
                MaximizeActiveViewport();
            }
            else
            {
                // Restore clears the maximized flag, so the split arrangement shown here remains
                // after the resize.
                Restore();
            }
        }

        /// <summary>
        /// Show all viewports that belong to the layout
        /// </summary>
        public void Show()
        {
            foreach (var viewport in _viewports)
            {
                viewport.Show();
            }
        }

        /// <summary>
        /// Hide all viewpoints that belong to the layout
        /// </summary>
        public void Hide()
        {
            foreach (var viewport in _viewports)
            {
                viewport.Hide();
            }
        }

        /// <summary>
        /// Redraw all viewports that belong to the layout
        /// </summary>
        public void Redraw()
        {
            foreach (var viewport in _viewports)
            {
                viewport.Redraw();
            }
        }

        /// <summary>
        /// Gets all viewports as an array
        /// </summary>
        /// <returns></returns>
        public ViewPort[] GetViewports()
        {
            return _viewports.ToArray();
        }

        /// <summary>
        /// Gets a viewport taking an id as parameter
        /// </summary>
        /// <param name="viewportId">from 0 to N</param>
        /// <param name="viewport">Output viewport</param>
        /// <returns>True if viewport was found, false otherwise</returns>
        public bool GetViewport(int viewportId, out ViewPort viewport)
        {
            viewport = null;
            if (!Contains(viewportId))
            {
                return false;
            }
            viewport = _viewports[viewportId];
            return true;
        }

        /// <summary>
        /// Gets the current viewport
        /// </summary>
        /// <returns></returns>
        public ViewPort GetCurrentViewport()
        {
            return _currentViewport;
        }

        /// <summary>
        /// Sets the current viewport
        /// </summary>
        /// <param name="viewportId"></param>
        /// <returns>False if the viewport wasn't found, True otherwise</returns>
        public bool SetCurrentViewport(int viewportId)
        {
            if (!Contains(viewportId))
            {
                return false;
            }
            _currentViewport = _viewports[viewportId];
            return true;
        }

        /// <summary>
        /// Gets the active viewport.
        /// </summary>
        /// <returns></returns>
        public ViewPort GetActiveViewport()
        {
            return _activeViewport;
        }

        /// <summary>
        /// Sets the active viewport.
        /// </summary>
        /// <param name="viewportId"></param>
        /// <returns>False if the viewport wasn't found, True otherwise</returns>
        public bool SetActiveViewport(int viewportId)
        {
            if (!Contains(viewportId))
            {
                return false;
            }
            _activeViewport = _viewports[viewportId];
            return true;
        }

        /// <summary>
        /// Helper method for top left viewport
        /// </summary>
        /// <returns></returns>
        protected ViewportDescription DefaultTopLeft()
        {
            // Every pane gets zero origin and size here; Restore gives the real rectangles once
            // _windowSize is known.
            return new ViewportDescription("", Vector2.Zero, Vector2.Zero, Vector2.One, true, true, false, false, _cameraFeatures,
                Resources.Resources.Top);
        }

        /// <summary>
        /// Helper method for top right viewport
        /// </summary>
        /// <returns></returns>
        protected ViewportDescription DefaultTopRight()
        {
            return new ViewportDescription("", Vector2.Zero, Vector2.Zero, Vector2.One, true, true, false, false, _cameraFeatures,
                Resources.Resources.Front);
        }

        /// <summary>
        /// Helper method for bottom left viewport
        /// </summary>
        /// <returns></returns>
        protected ViewportDescription DefaultBottomLeft()
        {
            return new ViewportDescription("", Vector2.Zero, Vector2.Zero, Vector2.One, true, true, false, false, _cameraFeatures,
                Resources.Resources.Left);
        }

        /// <summary>
        /// Helper method for bottom right viewport
        /// </summary>
        /// <returns></returns>
        protected ViewportDescription DefaultBottomRight()
        {
            return new ViewportDescription("", Vector2.Zero, Vector2.Zero, Vector2.One, true, true, false, false, _cameraFeatures,
                Resources.Resources.Perspective);
        }

        /// <summary>
        /// A maximized id that matches no viewport keeps the active viewport and leaves it not
        /// maximized.
        /// </summary>
        private void OnSettingsLoaded()
        {
            if (_viewportLayout.MaximizedViewPortId >= 0)
            {
                var maximized = _viewports.FirstOrDefault(x => x.GetId() == _viewportLayout.MaximizedViewPortId);
                _activeViewport = maximized ?? _activeViewport;
                _activeViewportMaximized = maximized != null;
            }
            else
            {
                _activeViewportMaximized = false;
            }

            if (_activeViewport == null)
            {
                return;
            }

            _activeViewport.Select();
            _activeViewport.Redraw();
        }

        /// <summary>
        /// Sets -1 first so that a pane left maximized earlier is not saved after it was restored.
        /// </summary>
        private void OnUpdateLayoutSettings()
        {
            _viewportLayout.MaximizedViewPortId = -1;
            if (_activeViewportMaximized)
            {
                _viewportLayout.MaximizedViewPortId = _activeViewport.GetId();
            }
        }

        private bool Contains(int viewportId)
        {
            // Accepts 0 to Count-1; this holds only while ids match list positions.
            return viewportId >= 0 && viewportId < _viewports.Count;
        }

        /// <summary>
        /// Copies each pane's camera and shading from the same id in the other layout. A pane whose
        /// id the other layout lacks keeps its own settings.
        /// </summary>
        public void CopyParams(BaseLayout layout)
        {
            foreach (var viewport in _viewports)
            {
                if (!layout.GetViewport(viewport.GetId(), out ViewPort viewportOrigin))
                {
                    continue;
                }
                viewport.GetSettings().CameraFrom.Value = viewportOrigin.GetSettings().CameraFrom.Value;
                viewport.GetSettings().CameraTo.Value = viewportOrigin.GetSettings().CameraTo.Value;
                viewport.GetSettings().CameraType.Value = viewportOrigin.GetSettings().CameraType.Value;
                viewport.GetSettings().FillMode.Value = viewportOrigin.GetSettings().FillMode.Value;
                viewport.GetSettings().ViewType.Value = viewportOrigin.GetSettings().ViewType.Value;
                viewport.GetSettings().RaiseSettingsLoaded();
            }

            // The maximized state is copied before RaiseSettingsLoaded, which reads
            // MaximizedViewPortId to pick the active pane.
            _activeViewportMaximized = layout._activeViewportMaximized;
            _viewportLayout.MaximizedViewPortId = layout._viewportLayout.MaximizedViewPortId;
            SetActiveViewport(layout.GetActiveViewport().GetId());
            SetCurrentViewport(layout.GetCurrentViewport().GetId());
            _viewportLayout.RaiseSettingsLoaded();
        }
    }
}
