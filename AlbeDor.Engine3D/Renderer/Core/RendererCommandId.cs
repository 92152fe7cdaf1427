/*
 * Byte commands telling the renderer to add, update or remove items.
 */
namespace AlbeDor.Engine3D.Renderer.Core;

#nullable enable

public enum RendererCommandId : byte
{
        Add,
        Update,
        Remove,
}
