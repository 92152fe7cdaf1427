/*
 * Holds the draw calls of one shader keyed by id, replacing any call with the same id, and draws
 * them all in one pass.
 */
using AlbeDor.CommonEntities.Enums;
using System.Runtime.CompilerServices;

namespace AlbeDor.Engine3D.Renderer.Core
{
    public class RenderTask
    {
        private readonly Dictionary<int, DrawCall> _drawCalls;

        public RenderTask()
        {
            _drawCalls = [];
        }

        public bool IsEmpty => _drawCalls.Count == 0;

        public void AddOrUpdate(DrawCall drawCall)
        {
            _drawCalls[drawCall.Id] = drawCall;
        }

        public void Remove(int drawCallId)
        {
            _drawCalls.Remove(drawCallId);
        }

        public void Perform(SceneObjectsDrawer drawer, RenderPassId renderStage)
        {
            // The program is bound once, with wrap sampling, before all the task's draw calls,
            // which run in dictionary enumeration order.
            drawer.UseShaderProgram(SamplingType.Wrap);
            foreach (var drawCall in _drawCalls.Values)
            {
                drawCall.Perform(drawer, renderStage);
            }
        }

        public void Clear()
        {
            _drawCalls.Clear();
        }
    }
}
