/*
 * Collects what one frame needs to render: the view (frustum, eye, combined matrix, viewport
 * size), a selection flag, and draw calls grouped per shader. Each draw call sits both in an
 * id-keyed registry and in the RenderTask for its ShaderId. The registry lets an update or removal
 * find the task a call currently sits in. Registry and tasks stay consistent only while changes go
 * through AddOrUpdate, Remove and Clear.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.Engine3D.Renderer.Core
{
    public class RenderFrame
    {
        public Frustum Frustum { get; private set; }
 
        public Vector3 Eye { get; private set; }

        public Matrix4x4 ViewProj { get; private set; }

        public Vector2 ViewportSize { get; private set; }

        public bool HasSelection { get; private set; }

        /// <summary>
        /// Filled with one task per ShaderId by the constructor; this class afterwards only clears
        /// the tasks and never adds or removes any.
        /// </summary>
        public readonly Dictionary<ShaderId, RenderTask> RenderTasks;

        /// <summary>
        /// Maps each id to its current draw call; it is used to find the old task when a call
        /// changes shader.
        /// </summary>
        private readonly Dictionary<int, DrawCall> _drawCalls = [];

        #region  to avoid heap allocation
        private readonly Dictionary<int, DrawCall> _tempDrawCalls = [];
        #endregion

        /// <summary>
        /// Creates one RenderTask for every ShaderId value (other names of a value share its task),
        /// so GetRenderTask throws only for values outside the enum.
        /// </summary>
        public RenderFrame()
        {
            RenderTasks = [];
            foreach (var id in Enum.GetValues(typeof(ShaderId)))
            {
                RenderTasks.TryAdd((ShaderId)id, new RenderTask());
            }
        }

        public void SetView(Frustum frustum, Vector3 eye, Matrix4x4 viewProj, Vector2 size)
        {
            Frustum = frustum;
            Eye = eye;
            ViewProj = viewProj;
            ViewportSize = size;
        }

        public void SetHasSelection(bool hasSelection)
        {
            HasSelection = hasSelection;
        }

        /// <summary>
        /// Re-adding an id overwrites the entry, and a draw call that changes ShaderId is removed
        /// from its old task.
        /// </summary>
        private void AddOrUpdate(DrawCall drawCall)
        {
            if (_drawCalls.TryGetValue(drawCall.Id, out var oldDrawCall) && oldDrawCall.ShaderId != drawCall.ShaderId)
            {
                GetRenderTask(oldDrawCall.ShaderId).Remove(drawCall.Id);
            }
            GetRenderTask(drawCall.ShaderId).AddOrUpdate(drawCall);
            _drawCalls[drawCall.Id] = drawCall;
        }

        public void AddOrUpdate(IEnumerable<DrawCall> drawCalls)
        {
            foreach(var drawCall in drawCalls)
            {
                AddOrUpdate(drawCall);
            }
        }

        public void Remove(IEnumerable<int> ids)
        {
            // With nothing registered there is nothing to remove; ids that are not found are
            // ignored.
            if (_drawCalls.Count == 0) return;

            foreach (var id in ids)
            {
                if (_drawCalls.TryGetValue(id, out var drawCall))
                {
                    _drawCalls.Remove(id);

                    GetRenderTask(drawCall.ShaderId)
                        .Remove(id);
                }
            }
        }

        /// <summary>
        /// Returns the same reused dictionary on every call, so the next call replaces its
        /// contents; callers must read or copy it first. Unknown ids are skipped.
        /// </summary>
        public Dictionary<int, DrawCall> GetDrawCalls(IEnumerable<int> ids)
        {
            _tempDrawCalls.Clear();
            if (_drawCalls.Count == 0) return _tempDrawCalls;

            foreach (var id in ids)
            {
                if (_drawCalls.TryGetValue(id, out var drawCall))
                {
                    _tempDrawCalls.Add(id, drawCall);
                }
            }
            return _tempDrawCalls;
        }

        private RenderTask GetRenderTask(ShaderId shaderId)
        {
            if (!RenderTasks.TryGetValue(shaderId, out var task))
            {
                throw new ArgumentException($"No shader program : {shaderId}");
            }
            return task;
        }

        /// <summary>
        /// Empties every task and the registry but keeps the task objects and the view data.
        /// </summary>
        public void Clear()
        {
            foreach (var task in RenderTasks.Values)
            {
                task.Clear();
            }
            _drawCalls.Clear();
        }
    }
}
