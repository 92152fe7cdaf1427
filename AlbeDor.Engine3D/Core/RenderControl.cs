/*
 * Runs a named background thread that, about once per millisecond, turns queued redisplay requests
 * into per-viewport flags. Then, for each visible viewport, it rebuilds, updates, traverses and
 * draws only what those flags ask for. Callers on any thread enqueue requests through
 * RequestRedisplay. _locker keeps SetViewports from replacing the viewport map during a pass.
 * Start needs an initialised renderer, and Stop waits for a pass that is already running. A
 * SharpDX exception ends the loop and raises DeviceRemoved.
 */
using AlbeDor.Engine3D.CameraManagement;
using AlbeDor.Engine3D.Core.Scene;
using AlbeDor.Engine3D.Core.ViewportsManagement;
using AlbeDor.Engine3D.Renderer.Interfaces;
using AlbeDor.Engine3D.Renderer.Renderers.DirectX;
using NLog;
using SharpDX;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace AlbeDor.Engine3D.Core
{
    public class RenderControl
    {
        private readonly SceneGraph _sceneGraph;
        private readonly DxRenderer _renderer;
        private readonly ViewportsManager _viewportsManager;

        /// <summary>
        /// A concurrent queue, because requests are added from other threads while the render
        /// thread removes them.
        /// </summary>
        private readonly ConcurrentQueue<RenderRequestArgs> _requestQueue
            = new ConcurrentQueue<RenderRequestArgs>();

        /// <summary>
        /// Set for the whole of a pass in Perform; Stop, on another thread, waits until it is false
        /// again.
        /// </summary>
        private volatile bool _renderInProgress = false;
        private readonly string _name;
        public bool RenderingOn { get; private set; }

        /// <summary>
        /// Nothing in this class resets it. While it is true, every loop pass runs even with an
        /// empty queue and draws the active viewport.
        /// </summary>
        public bool ForceRenderNextFrame { get; set; }

        private Thread _thread = null;

        private readonly Dictionary<ViewPort, FrameControl> _viewportsFrames = new();

        /// <summary>
        /// Request types that make a viewport that matches the request's kind traverse again, as
        /// well as rebuild or geometry update.
        /// </summary>
        private readonly HashSet<RenderRequestType> _traverseNeed = new()
        {
            RenderRequestType.VisibilityChanged,
            RenderRequestType.MaterialChanged,
            RenderRequestType.ViewportChanged,
            RenderRequestType.EndTransformation,
        };

        /// <summary>
        /// Cleared by Stop, by the finalizer and by a Direct3D error, which ends the thread's while
        /// loop.
        /// </summary>
        private volatile bool _loopLive = true;
        private readonly object _locker = new();

        public RenderControl(string name, SceneGraph sceneGraph, DxRenderer renderer, ViewportsManager viewportsManager)
        {
            if (sceneGraph == null || renderer == null || viewportsManager == null)
            {
                throw new ArgumentNullException(nameof(RenderControl));
            }
            _sceneGraph = sceneGraph;
            _renderer = renderer;
            _viewportsManager = viewportsManager;
            _name = name;
        }

        ~RenderControl()
        {
            _loopLive = false;
        }

        public void Start()
        {
            // RenderingOn stays true after a Direct3D error, so Stop must be called before Start
            // can start a new loop.
            if (!_renderer.Initialized || RenderingOn) return;

            // Any earlier loop thread is told to exit and waited on before a new one starts, so
            // two loops never render at once.
            _loopLive = false;
            if (_thread != null)
            {
                while (_thread.IsAlive)
                {
                    Thread.Sleep(10);
                }
                _thread = null;
            }

            _loopLive = true;
            _thread =
                new Thread(() =>
                {
                    while (_loopLive)
                    {
                        Perform();
                        Thread.Sleep(TimeSpan.FromMilliseconds(1));
                    }
                })
                { Name = _name };
            _thread.Start();
            RenderingOn = true;
        }

        /// <summary>
        /// Returns false if rendering was not on. It waits only for the current pass to finish; the
        /// thread itself is joined by the next Start.
        /// </summary>
        public bool Stop()
        {
            if (!RenderingOn) return false;
            RenderingOn = false;
            _loopLive = false;
            while (_renderInProgress)
                Thread.Sleep(10);
            return true;
        }

        /// <summary>
        /// Drops every frame's contents and every pending request without taking _locker.
        /// </summary>
        public void Clear()
        {
            _renderer.SetShowRuler(false);
            foreach (var frameControl in _viewportsFrames.Values)
            {
                frameControl.RenderFrame.Clear();
            }
            _requestQueue.Clear();
        }

        /// <summary>
        /// Every viewport gets a fresh FrameControl. The ViewportChangedAll request that follows
        /// makes all of them rebuild, traverse and redraw. A viewport listed twice makes Add throw
        /// after the map has already been cleared.
        /// </summary>
        public void SetViewports(List<ViewPort> viewports)
        {
            if (viewports == null) throw new ArgumentNullException(nameof(viewports));
            lock (_locker)
            {
                _viewportsFrames.Clear();
                foreach (var viewport in viewports)
                {
                    _viewportsFrames.Add(viewport, new FrameControl());
                }
            }
            RequestRedisplay(RenderRequestArgs.ViewportChangedAll);
        }

        public event Action? DeviceRemoved;

        public void RequestRedisplay(RenderRequestArgs args)
        {
            _requestQueue.Enqueue(args);
        }

        private void Perform()
        {
            // A pass is skipped when the loop is stopping, rendering is off, or there is neither a
            // queued request nor a forced frame.
            if (!_loopLive || !RenderingOn || (_requestQueue.IsEmpty && !ForceRenderNextFrame)) return;

            _renderInProgress = true;

            try
            {
                lock (_locker)
                {
                    // ProcessQueue returns false if rendering is switched off partway through, so
                    // nothing is drawn from a half-applied batch.
                    if (ProcessQueue())
                    {
                        RenderViewPorts();
                    }
                }
            }
            catch (SharpDXException e)
            {
                // Direct3D failures end the loop and notify subscribers; other exceptions are
                // caught and logged inside RenderViewPorts.
                LogManager.GetCurrentClassLogger().Error("Direct3D ERROR: " + e.Message);
                _loopLive = false;
                DeviceRemoved?.Invoke();
            }
            finally
            {
                _renderInProgress = false;
            }
        }

        private void RenderViewPorts()
        {
            if (!RenderingOn) return;
            // End runs in the finally block, so it still runs after an early return or a logged
            // error.
            _renderer.Begin();
            try
            {
                foreach (var (viewport, frameControl) in _viewportsFrames)
                {
                    if (!RenderingOn) return;
                    if (!viewport.IsVisible()) continue;
                    // A selection change forces a rebuild and a traversal of the frame, even
                    // without other requests.
                    if (frameControl.RebuildNeed|| frameControl.SelectionUpdateNeed)
                    {
                        _sceneGraph.RebuildRenderFrame(frameControl.RenderFrame);
                    }
                    if (frameControl.GeometryUpdateNeed)
                    {
                        _sceneGraph.UpdateChangedGeometry(frameControl.RenderFrame);
                    }
                    if (frameControl.TraversalNeed || frameControl.SelectionUpdateNeed)
                    {
                        // The frame's view is taken from the viewport's camera right before
                        // traversal, so culling uses the current frustum.
                        frameControl.RenderFrame.SetView(viewport.GetBoundingFrustum(), viewport.GetCameraLook().From, viewport.GetViewProj(), viewport.GetSize());
                        _sceneGraph.Traversal(frameControl.RenderFrame);
                    }
                    // ForceRenderNextFrame redraws only the active viewport; other viewports still
                    // need RedrawNeed.
                    if (frameControl.RedrawNeed ||
                        (ForceRenderNextFrame && viewport.GetId() == _viewportsManager.GetActiveViewportId()))
                    {
                        _renderer.Render(viewport, frameControl.RenderFrame);
                    }

                    // Ruler components are drawn on the active viewport every pass, whether or not
                    // the scene was redrawn.
                    if (viewport.GetId() == _viewportsManager.GetActiveViewportId())
                    {
                        _renderer.RenderRulerComponents(viewport);
                    }
                    // The flags are reset even when the scene was not drawn, so requests already
                    // applied to this viewport do not carry into the next pass.
                    frameControl.ClearRequests();
                    viewport.Updated = false;
                }

                _renderer.RenderCanvasObjects();
            }
            catch (Exception e) when (e is not SharpDXException)
            {
                LogManager.GetCurrentClassLogger().Error(e, "Viewport rendering error: " + e.Message);
            }
            finally
            {
                _renderer.End();
            }
        }

        private bool ProcessQueue()
        {
            // The count is taken once, so requests queued during this loop wait for the next pass.
            // For example, if 3 are queued and 2 more arrive meanwhile, only 3 are handled now.
            int size = _requestQueue.Count;
            for (int i = 0; i < size; i++)
            {
                if (!RenderingOn) return false;
                if (!_requestQueue.TryDequeue(out var args))
                {
                    break;
                }
                // Every request reaches every viewport. Rebuild, geometry and selection flags are
                // set regardless of kind, but traversal and redraw depend on it. For example,
                // GeometryChanged for Active marks geometry on an inactive viewport but neither
                // traverses nor redraws it, while the active viewport does both.
                foreach (var (viewport, frameControl) in _viewportsFrames)
                {
                    if (!RenderingOn) return false;
                    bool suitable = IsSuitable(viewport, args.ViewportKind);
                    // Material, viewport and end-of-transformation changes mark a full rebuild on
                    // every viewport.
                    frameControl.RebuildNeed = frameControl.RebuildNeed ||
                        args.Type == RenderRequestType.MaterialChanged ||
                        args.Type == RenderRequestType.ViewportChanged ||
                        args.Type == RenderRequestType.EndTransformation;
                    frameControl.GeometryUpdateNeed |=
                        args.Type == RenderRequestType.GeometryChanged;
                    frameControl.SelectionUpdateNeed |=
                        args.Type == RenderRequestType.SelectionChanged;
                    frameControl.TraversalNeed |=
                        suitable && (_traverseNeed.Contains(args.Type)
                                     || frameControl.RebuildNeed
                                     || frameControl.GeometryUpdateNeed);
                    // Or-ed, so a redraw requested earlier in the batch is kept.
                    frameControl.RedrawNeed |= suitable ||
                      frameControl.TraversalNeed ||
                      args.Type == RenderRequestType.ModeChanged ||
                      args.Type == RenderRequestType.AnimationGeometryChanged ||
                      args.Type == RenderRequestType.AnimationSelectionChanged;
                }
            }

            return true;
        }

        /// <summary>
        /// Maps a request's viewport kind to a yes or no for one viewport; any kind other than All,
        /// Active or Current matches none.
        /// </summary>
        private bool IsSuitable(ViewPort viewPort, RenderViewportKind kind)
        {
            switch (kind)
            {
                case RenderViewportKind.All:
                    return true;
                case RenderViewportKind.Active:
                    return viewPort.GetId() == _viewportsManager.GetActiveViewportId();
                case RenderViewportKind.Current:
                    return viewPort.GetId() == _viewportsManager.GetCurrentViewportId();

            }
            return false;
        }
    }
}
