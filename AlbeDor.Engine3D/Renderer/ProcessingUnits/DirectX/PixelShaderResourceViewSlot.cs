/*
 * Pixel-shader resource slot indices counted from 0. FakeColors lands on 10, and an inserted
 * member would shift every later slot.
 */
namespace AlbeDor.Engine3D.Renderer.ProcessingUnits.DirectX;

#nullable enable

public enum PixelShaderResourceViewSlot : byte
{
        DiffuseTex2D, //0
        OpacityTex2D,
        LightSrcInstanceData,
        IesDataTex2D,
        LightSrcInstanceColors,
        VoxelsTex1D,
        LightInfluenceListsTex1D,
        MultiPassRenderingTex2D_1,
        MultiPassRenderingTex2D_2,

        ShadowTextures, //9
        FakeColors
}
