/*
 * A sub-storage that adds nothing to the base class, so it stores and updates graphic objects per
 * entity id exactly as the base does.
 */
using AlbeDor.Engine3D.Renderer.ShadersManagement;
using SharpDX.Direct3D11;
using Device = SharpDX.Direct3D11.Device;

namespace AlbeDor.Engine3D.Renderer.Storages.DirectX;

public class DxBlackRectangleGraphicObjectSubStorage : BaseDxGraphicObjectSubStorage
{
    public DxBlackRectangleGraphicObjectSubStorage(Device device, ShaderStorage shaders)
        : base(device, shaders)
    {
    }
}
