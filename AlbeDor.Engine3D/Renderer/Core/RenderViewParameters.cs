/*
 * Snapshot of a viewport's camera position, view, projection, combined view-projection and size,
 * read once by FromViewport. These value types are stored in read-only properties, so later camera
 * or viewport changes do not alter an existing instance. The private constructor means instances
 * come from FromViewport or are left at their default.
 */
using AlbeDor.Engine3D.CameraManagement;
using System.Numerics;

namespace AlbeDor.Engine3D.Renderer.Core
{
    public readonly struct RenderViewParameters
    {
        public Vector3 From { get; }

        public Matrix4x4 View { get; }

        public Matrix4x4 Proj { get; }

        public Matrix4x4 ViewProj { get; }

        public Vector2 ViewportAbsoluteSize { get; }

        private RenderViewParameters(Vector3 from,
            Matrix4x4 view, Matrix4x4 proj, Matrix4x4 viewProj,
            Vector2 viewportAbsoluteSize)
        {
            From = from;
            View = view;
            Proj = proj;
            ViewProj = viewProj;
            ViewportAbsoluteSize = viewportAbsoluteSize;
        }

        public static RenderViewParameters FromViewport(ViewPort viewport)
        {
            var from = viewport.GetCurrentCameraActualPosition();
            var view = viewport.GetView();
            var proj = viewport.GetProj();
            var viewProj = viewport.GetViewProj();
            var viewportSize = viewport.GetSize();
            return new RenderViewParameters(
                from,
                view, proj, viewProj,
                viewportSize);
        }
    }
}
