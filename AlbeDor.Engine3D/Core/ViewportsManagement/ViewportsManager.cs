/*
 * Keeps one instance of each of four viewport layouts and tracks two roles within them. The
 * current viewport receives input signals, is handed to the VCL manager and is chosen by input
 * that is not a press. The active viewport is chosen by right or middle presses.
 * ProcessInputEvents sorts each mouse event into one of these paths. It leaves the current
 * viewport alone while a middle-button drag is held, so moving across panes keeps the same target.
 * Every layout gets RedrawViewport as its redraw callback. That callback has no effect, and no
 * viewport items reach the DxRenderer, until SetRenderer has supplied the renderer and render
 * control. The layout settings are registered with the settings service under "ViewPortSettings".
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.CameraManagement.Layouts;
using AlbeDor.Engine3D.CameraManagement.Settings;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Renderer.Interfaces;
using AlbeDor.Engine3D.Renderer.Renderers.DirectX;
using AlbeDor.Engine3D.VCL;
using System.Numerics;

namespace AlbeDor.Engine3D.Core.ViewportsManagement
{
    public class ViewportsManager
    {
        /// <summary>
        /// Raised with Maximized, Restored, CurrentViewportChanged or ActiveViewportChanged; both
        /// delegates start as no-ops, so raising them needs no subscriber.
        /// </summary>
        public EventHandler VisualStateChanged = (o, e) => { };
        public Action CameraChanged = () => { };
        /// <summary>
        /// Filled once in the constructor; switching layout only changes which instance is current,
        /// so each layout keeps its own viewports and maximized state.
        /// </summary>
        private readonly Dictionary<ViewportsLayoutType, BaseLayout> _layouts;

        private ViewportsLayoutType _currentViewportsLayoutType;
        private BaseLayout _currentLayout;
        private ViewPort _currentViewport;
        private ViewPort _activeViewport;
        /// <summary>
        /// Last location handled by SwitchCurrentViewport, used to skip repeated events while the
        /// pointer stays in one viewport.
        /// </summary>
        private ViewportLocation _oldViewportLocation;

        private readonly IVclManager _vclManager;

        /// <summary>
        /// Both stay null until SetRenderer runs, and the render helpers return early while they
        /// are null.
        /// </summary>
        private DxRenderer? _renderer;
        private RenderControl? _renderControl;

        private readonly ViewportLayoutSettingsManager _viewportLayoutSettings;

        public ViewportsManager(CameraFeatures cameraFeatures, IVclManager vclManager, AlbeDor.CommonEntities.Interfaces.ISettingsService settingsService)
        {
            _vclManager = vclManager;

            _viewportLayoutSettings = new ViewportLayoutSettingsManager();

            settingsService.Register(AlbeDor.CommonEntities.Enums.SettingsType.ViewPortSettings, _viewportLayoutSettings, "ViewPortSettings");

            // Each layout gets the settings entry whose ViewportLayoutType matches (null if there
            // is none) and RedrawViewport as its callback.
            _layouts = new Dictionary<ViewportsLayoutType, BaseLayout>
            {
                { ViewportsLayoutType.OnePane, new OnePaneLayout(cameraFeatures, _viewportLayoutSettings.Layouts.FirstOrDefault(x=> x.ViewportLayoutType == ViewportsLayoutType.OnePane), RedrawViewport) },
                { ViewportsLayoutType.TwoPanesHorizontal, new TwoPanesHorizontalLayout(cameraFeatures, _viewportLayoutSettings.Layouts.FirstOrDefault(x=> x.ViewportLayoutType == ViewportsLayoutType.TwoPanesHorizontal), RedrawViewport) },
                { ViewportsLayoutType.TwoPanesVertical, new TwoPanesVerticalLayout(cameraFeatures, _viewportLayoutSettings.Layouts.FirstOrDefault(x=> x.ViewportLayoutType == ViewportsLayoutType.TwoPanesVertical), RedrawViewport) },
                { ViewportsLayoutType.FourPanes, new FourPanesLayout(cameraFeatures, _viewportLayoutSettings.Layouts.FirstOrDefault(x=> x.ViewportLayoutType == ViewportsLayoutType.FourPanes), RedrawViewport) }
            };

            _currentViewportsLayoutType = ViewportsLayoutType.OnePane;
            _currentLayout = _layouts[_currentViewportsLayoutType];

            _currentViewport?.SetCurrent(false);
            _activeViewport?.SetActive(false);

            _currentViewport = _currentLayout.GetCurrentViewport();
            _activeViewport = _currentLayout.GetActiveViewport();

            _currentViewport?.SetCurrent(true);
            _activeViewport?.SetActive(true);

            // Routing the default location through the two setters highlights and selects it and
            // raises the state events; the current part is skipped if no VCL manager was given.
            _oldViewportLocation = ViewportLocation.Default();

            SetCurrentViewport(_oldViewportLocation);
            SetActiveViewport(_oldViewportLocation);
        }

        /// <summary>
        /// Resizes and redraws every layout, not just the shown one, so a hidden layout already has
        /// the right size when it is switched to.
        /// </summary>
        public void Resize(Vector2 windowSize)
        {
            foreach (var layout in _layouts.Values)
            {
                layout.Resize(windowSize);
                layout.Redraw();
            }
        }

        public BaseLayout GetCurrentLayout()
        {
            return _currentLayout;
        }

        /// <summary>
        /// Copies the given layout's parameters into the existing current instance instead of
        /// replacing it, then re-reads its active and current viewports and maximizes if the source
        /// was maximized.
        /// </summary>
        public void SetLayout(BaseLayout layout)
        {
            _currentLayout.CopyParams(layout);

            _activeViewport = _currentLayout.GetActiveViewport();
            _currentViewport = _currentLayout.GetCurrentViewport();

            if (layout.IsActiveViewportMaximized())
            {
                _currentLayout.MaximizeActiveViewport();
            }

            _currentLayout.Redraw();
        }

        /// <summary>
        /// Returns false without changing anything for a type missing from the dictionary. The old
        /// layout is hidden and redrawn first so its panes leave the screen. The new one is
        /// maximized if its active viewport was left maximized, and shown otherwise. The current
        /// and active flags then move from the old viewports to the new ones.
        /// </summary>
        public bool SetCurrentLayout(ViewportsLayoutType viewportsLayoutType)
        {
            if (!_layouts.ContainsKey(viewportsLayoutType))
            {
                return false;
            }

            _currentLayout?.Hide();
            _currentLayout?.Redraw();

            _currentViewportsLayoutType = viewportsLayoutType;
            _currentLayout = _layouts[_currentViewportsLayoutType];

            if (_currentLayout.IsActiveViewportMaximized())
            {
                _currentLayout.MaximizeActiveViewport();
            }
            else
            {
                _currentLayout?.Show();
            }

            _currentLayout?.Redraw();

            _currentViewport?.SetCurrent(false);
            _activeViewport?.SetActive(false);

            _currentViewport = _currentLayout.GetCurrentViewport();
            _activeViewport = _currentLayout.GetActiveViewport();

            _currentViewport?.SetCurrent(true);
            _activeViewport?.SetActive(true);

            return true;
        }

        /// <summary>
        /// Registers the canvas items of every viewport in every layout with the renderer, then
        /// leaves all layouts hidden.
        /// </summary>
        public void SetRenderer(DxRenderer renderer, RenderControl renderControl)
        {
            _renderer = renderer;
            _renderControl = renderControl;

            foreach (var layout in _layouts.Values)
            {
                AddLayoutItemsForRendering(layout);
            }

            HideAllLayouts();
        }

        /// <summary>
        /// GetId of the current viewport; SwitchActiveViewport treats a negative value as no
        /// viewport.
        /// </summary>
        public int GetCurrentViewportId()
        {
            return _currentViewport.GetId();
        }

        public ViewPort GetCurrentViewport()
        {
            return _currentViewport;
        }

        public int GetActiveViewportId()
        {
            return _activeViewport.GetId();
        }

        /// <summary>
        /// Returns a new list built from the current layout's viewports, or null when the layout or
        /// its viewport array is null.
        /// </summary>
        public List<ViewPort> GetViewPorts()
        {
            return _currentLayout?.GetViewports()?.ToList();
        }

        public ViewPort GetActiveViewport()
        {
            return _activeViewport;
        }

        /// <summary>
        /// Toggles the maximized state of the active viewport. Restoring also calls Show so the
        /// other panes reappear, and the raised event reports which way it went.
        /// </summary>
        public void MaximizeRestoreActiveViewport()
        {
            if (_currentLayout.IsActiveViewportMaximized())
            {
                _currentLayout.Restore();

                _currentLayout.Show();
                _currentLayout.Redraw();

                VisualStateChanged?.Invoke(this, new ViewportEventArgs(ViewportEventType.Restored));
            }
            else
            {
                _currentLayout.MaximizeActiveViewport();
                _currentLayout.Redraw();

                VisualStateChanged?.Invoke(this, new ViewportEventArgs(ViewportEventType.Maximized));
            }
        }

        public void RestoreDefaultViewportSettings()
        {
            _viewportLayoutSettings.ToDefault();
        }

        /// <summary>
        /// Capture holds when the held keys are exactly the middle button, alone or with only Shift
        /// or only Ctrl; equality means combinations such as Shift+Ctrl+middle do not count.
        /// </summary>
        public void ProcessInputEvents(InputEventsArgs args)
        {
            bool captured =
                args.KeyHold == (KeyHold.Shift | KeyHold.MiddleButton) ||
                args.KeyHold == (KeyHold.Ctrl | KeyHold.MiddleButton) ||
                args.KeyHold == KeyHold.MiddleButton;

            SwitchViewports(args, captured);
        }

        /// <summary>
        /// Only the current viewport receives input signals; nothing happens while it is null.
        /// </summary>
        public void OnInputEvent(InputSignal inputSignal)
        {
            _currentViewport?.OnInputEvent(inputSignal);
        }

        /// <summary>
        /// Hit-tests the visible, pickable viewports of the current layout in array order, and the
        /// first match wins. By default the test is strict, so a point on an edge misses. For
        /// example, with origin (0,0) and size (400,300), the point (400,150) misses unless
        /// includeBorders is true. The result always carries the current layout type, with id -1
        /// when nothing is hit.
        /// </summary>
        private ViewportLocation GetViewportIdUnderPoint(Vector2 mousePosition, bool includeBorders = false)
        {
            var viewports = _currentLayout.GetViewports();

            for (var i = 0; i < viewports.Length; i++)
            {
                var viewport = viewports[i];

                if (viewport.IsVisible() && viewport.IsPickable())
                {
                    var origin = viewport.GetOrigin();
                    var size = viewport.GetSize();
                    var insideBorders = includeBorders ?
                         mousePosition.X >= origin.X && mousePosition.Y >= origin.Y && mousePosition.X <= origin.X + size.X && mousePosition.Y <= origin.Y + size.Y :
                         mousePosition.X > origin.X && mousePosition.Y > origin.Y && mousePosition.X < origin.X + size.X && mousePosition.Y < origin.Y + size.Y;

                    if (insideBorders)
                    {
                        return new ViewportLocation(_currentViewportsLayoutType, i);
                    }
                }
            }

            return new ViewportLocation(_currentViewportsLayoutType, -1);
        }

        /// <summary>
        /// Returns with nothing changed if there is no VCL manager, the layout type is unknown or
        /// the layout has no viewport with that id. Otherwise the old viewport is unsubscribed,
        /// unflagged, unhighlighted and redrawn before the switch, so only one viewport stays
        /// highlighted. The target's layout becomes the current layout. The new viewport is
        /// highlighted, flagged, passed to the VCL manager and announced.
        /// </summary>
        private void SetCurrentViewport(ViewportLocation viewportLocation)
        {
            if (_vclManager == null)
            {
                return;
            }

            if (!_layouts.TryGetValue(viewportLocation.LayoutType, out var layout))
            {
                return;
            }

            if (!layout.GetViewport(viewportLocation.ViewportId, out var viewport))
            {
                return;
            }

            if (_currentViewport != null)
            {
                _currentViewport.CameraChanged -= OnCurrentViewportCameraChanged;
            }

            _currentViewport?.SetCurrent(false);
            _currentViewport?.Unhighlight();
            _currentViewport?.Redraw();

            _currentViewportsLayoutType = viewportLocation.LayoutType;
            _currentLayout = layout;
            _currentViewport = viewport;
            _currentLayout.SetCurrentViewport(viewportLocation.ViewportId);

            if (_currentViewport == null)
            {
                return;
            }

            _currentViewport.Highlight();
            _currentViewport.Redraw();
            _currentViewport?.SetCurrent(true);
            _vclManager.SetViewport(_currentViewport, false, false, true);
            VisualStateChanged?.Invoke(this, new ViewportEventArgs(ViewportEventType.CurrentViewportChanged));

            // Only the current viewport holds the handler; it is removed when another viewport
            // becomes current, so CameraChanged is raised once per camera change.
            if (_currentViewport != null)
            {
                _currentViewport.CameraChanged -= OnCurrentViewportCameraChanged;
                _currentViewport.CameraChanged += OnCurrentViewportCameraChanged;
            }
        }

        private void OnCurrentViewportCameraChanged()
        {
            CameraChanged.Invoke();
        }


        /// <summary>
        /// Same lookup as SetCurrentViewport but without the VCL manager check. It uses
        /// Unselect/Select rather than highlighting, and it also makes the target's layout current.
        /// </summary>
        private void SetActiveViewport(ViewportLocation viewportLocation)
        {
            if (!_layouts.TryGetValue(viewportLocation.LayoutType, out var layout))
            {
                return;
            }

            if (!layout.GetViewport(viewportLocation.ViewportId, out var viewport))
            {
                return;
            }

            _activeViewport?.SetActive(false);
            _activeViewport?.Unselect();
            _activeViewport?.Redraw();

            _currentViewportsLayoutType = viewportLocation.LayoutType;
            _currentLayout = layout;
            _activeViewport = viewport;
            _currentLayout.SetActiveViewport(viewportLocation.ViewportId);

            _activeViewport.Select();
            _activeViewport.Redraw();
            _activeViewport?.SetActive(true);
            VisualStateChanged?.Invoke(this, new ViewportEventArgs(ViewportEventType.ActiveViewportChanged));
        }

        /// <summary>
        /// Runs on right or middle presses. If there is no active viewport (negative id), the
        /// current viewport becomes active without a hit test. Otherwise the pane under the pointer
        /// becomes active, unless the pointer hits nothing or the same viewport. For example, in a
        /// four-pane layout with pane 0 active, a right click inside pane 2 activates pane 2.
        /// </summary>
        private void SwitchActiveViewport(InputEventsArgs args)
        {
            var activeLayoutType = _currentViewportsLayoutType;

            if (activeLayoutType < 0)
            {
                return;
            }

            var activeViewportId = GetCurrentViewportId();

            if (activeViewportId < 0)
            {
                return;
            }

            var oldActiveViewportId = GetActiveViewportId();

            if (oldActiveViewportId < 0)
            {
                var newActiveViewport = new ViewportLocation(activeLayoutType, activeViewportId);

                SetActiveViewport(newActiveViewport);

                return;
            }

            var viewportLocation = GetViewportIdUnderPoint(args.Location);
            var layoutType = viewportLocation.LayoutType;

            if (layoutType < 0)
            {
                return;
            }

            var activeViewPortId = viewportLocation.ViewportId;

            if (activeViewPortId < 0)
            {
                return;
            }

            if (activeViewPortId == oldActiveViewportId)
            {
                return;
            }

            var newActiveViewPort = new ViewportLocation(layoutType, activeViewPortId);

            SetActiveViewport(newActiveViewPort);
        }

        /// <summary>
        /// Skipped during a captured middle drag. A wheel event keeps the current viewport's id
        /// whatever pane is under the pointer, so the location usually equals the last one and
        /// scrolling does not switch panes. A location equal to the last handled one is ignored, so
        /// only entering a different pane calls SetCurrentViewport.
        /// </summary>
        private void SwitchCurrentViewport(InputEventsArgs args, bool captured)
        {
            if (captured)
            {
                return;
            }

            var viewportLocation = GetViewportIdUnderPoint(args.Location);

            if (viewportLocation.LayoutType < 0)
            {
                return;
            }

            if (InputEventType.MouseWheel == args.Type)
            {
                viewportLocation = new ViewportLocation(viewportLocation.LayoutType, GetCurrentViewportId());
            }

            if (viewportLocation.ViewportId < 0)
            {
                return;
            }

            if (_oldViewportLocation == viewportLocation)
            {
                return;
            }

            _oldViewportLocation = viewportLocation;

            SetCurrentViewport(viewportLocation);
        }

        /// <summary>
        /// Any non-press event may change the current viewport; only right or middle presses change
        /// the active one, and left presses do neither.
        /// </summary>
        private void SwitchViewports(InputEventsArgs args, bool captured)
        {
            if (!args.Down)
            {
                SwitchCurrentViewport(args, captured);
            }
            else if (args.Down)
            {
                if (args.Type == InputEventType.RightButton ||
                    args.Type == InputEventType.MiddleButton)
                {
                    SwitchActiveViewport(args);
                }
            }
        }

        private void AddLayoutItemsForRendering(BaseLayout? layout)
        {
            if (layout == null)
            {
                return;
            }

            var viewPorts = layout.GetViewports();

            foreach (var viewPort in viewPorts)
            {
                AddViewportItemsForRendering(viewPort);
            }
        }

        /// <summary>
        /// Does nothing before SetRenderer; otherwise it adds the viewport's visual items to the
        /// renderer's canvas.
        /// </summary>
        private void AddViewportItemsForRendering(ViewPort viewport)
        {
            if (_renderer is null)
            {
                return;
            }

            if (viewport is null)
            {
                return;
            }

            var entities = viewport.GetVisualComponentItems();
            _renderer.AddCanvasItems(entities);
        }

        /// <summary>
        /// Callback given to every layout. After SetRenderer, it updates the viewport's canvas
        /// items and asks the render control for a full redisplay with ModeChangedAll.
        /// </summary>
        private void RedrawViewport(ViewPort? viewport)
        {
            if (_renderer is null)
            {
                return;
            }

            if (_renderControl is null)
            {
                return;
            }

            if (viewport is null)
            {
                return;
            }

            var entities = viewport.GetVisualComponentItems();

            _renderer.UpdateCanvasItems(entities);

            _renderControl.RequestRedisplay(RenderRequestArgs.ModeChangedAll);
        }

        /// <summary>
        /// Hides and redraws each layout so none of their panes remain drawn.
        /// </summary>
        private void HideAllLayouts()
        {
            if (_layouts is null)
            {
                return;
            }

            foreach (var layout in _layouts.Values)
            {
                layout.Hide();
                layout.Redraw();
            }
        }

        /// <summary>
        /// Covers every layout in the settings, not only the shown one. It raises each layout's
        /// settings update and then the camera settings update of each of its viewports.
        /// </summary>
        public void UpdateSettings()
        {
            foreach (var layout in _viewportLayoutSettings.Layouts)
            {
                layout.RaiseUpdateLayoutSettings();

                foreach (var viewport in layout.ViewPortSettings)
                {
                    viewport.Value.RaiseUpdateCameraSettings();
                }
            }
        }
    }
}
