/*
 * Diffuse texture type that loads through DxTexture and adds a fallback texture for materials
 * without a diffuse image.
 */
using AlbeDor.CommonEntities.Cache;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using Device = SharpDX.Direct3D11.Device;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.Resources
{
    public class DxDiffuseTexture : DxTexture
    {
        public DxDiffuseTexture(Device device, LCTexture lcTexture) : base(device, lcTexture) { }

        /// <summary>
        /// Runs the base constructor with null, which leaves the view null, then assigns a new 1x1
        /// view built from the shared 4-byte Data array. Each call creates a new GPU texture.
        /// </summary>
        public static DxDiffuseTexture Default(Device device)
        {
            GetTexture(device, Data, 1, 1, 4, Format.R8G8B8A8_UNorm, out var texture);
            return new DxDiffuseTexture(device, null) { Texture2DView = texture };
        }
    }
}
