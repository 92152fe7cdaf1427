/*
 * A sub-storage that only forwards its device and shader storage to the base, inheriting all its
 * add, update and remove logic.
 */
using AlbeDor.Engine3D.Renderer.ShadersManagement;
using SharpDX.Direct3D11;
using Device = SharpDX.Direct3D11.Device;

namespace AlbeDor.Engine3D.Renderer.Storages.DirectX;

public class DxGlowGraphicObjectSubStorage : BaseDxGraphicObjectSubStorage
{
    public DxGlowGraphicObjectSubStorage(Device device, ShaderStorage shaders)
        : base(device, shaders)
    {
    }
}
