/*
 * Bump-map texture type: all loading and disposal come from DxTexture, and a null texture yields a
 * null view.
 */
using AlbeDor.CommonEntities.Cache;
using SharpDX.Direct3D11;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.Resources
{
    public class DxBumpTexture : DxTexture
    {
        public DxBumpTexture(Device device, LCTexture lcTexture) : base(device, lcTexture) { }
    }
}
