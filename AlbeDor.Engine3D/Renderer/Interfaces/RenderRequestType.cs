/*
 * Byte reasons for a render request, such as paint, resize, changes to content, camera, lights,
 * selection or animation, screen capture and redraw.
 */
namespace AlbeDor.Engine3D.Renderer.Interfaces;

#nullable enable

public enum RenderRequestType : byte
{
        Paint,
        Resize,
        GeometryChanged,
        MaterialChanged,
        CameraChanged,
        ModeChanged,
        LightChanged,
        EnvironmentLightChanged,
        BakingFinished,
        VclChanged,
        ViewportChanged,
        LampsColorsChanged,
        LampsColorIdsChanged,
        VisibilityChanged,
        EndTransformation,
        SelectionChanged,
        AnimationGeometryChanged,
        AnimationSelectionChanged,
        ScreenCapture,
        RefreshRedraw,
        /// <summary>
        /// ZeroRequest is the last member, with value 20; Paint holds 0.
        /// </summary>
        ZeroRequest
}
