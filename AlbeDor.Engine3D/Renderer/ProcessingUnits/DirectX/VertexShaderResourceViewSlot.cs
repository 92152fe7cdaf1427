/*
 * Vertex-shader slots: instance colours at 0 and instance data pinned to 2.
 */
namespace AlbeDor.Engine3D.Renderer.ProcessingUnits.DirectX;

#nullable enable

public enum VertexShaderResourceViewSlot : byte
{
        LightSrcInstanceColors,

        LightSrcInstanceData = 2,
}
