/*
 * Which viewports a render targets: all of them, the current one, or the active one.
 */
namespace AlbeDor.Engine3D.Renderer.Interfaces;

#nullable enable

public enum RenderViewportKind : byte
{
        All,
        Current,
        Active
}
