/*
 * Builds the GPU-side resource objects for meshes, textures and materials, passing its one
 * Direct3D 11 device to every object it creates. Diffuse and opacity textures fall back to a
 * generated one-pixel default when given null. Bump and specular textures are built as given.
 * Materials and shadow data need no device, so those creators are static.
 */
using AlbeDor.CommonEntities.Cache;
using SharpDX.Direct3D11;

namespace AlbeDor.Engine3D.Renderer.Resources
{
    public class Dx11ResourceFactory
    {
        private readonly Device _device;

        public Dx11ResourceFactory(Device direct3D11Device) => _device = direct3D11Device;

        public DxLod CreateLod(LCMeshLod meshLod, LCMeshDescription meshDescription) =>
            new DxLod(_device, meshLod, meshDescription);

        /// <summary>
        /// Only a null argument selects the default. A texture object with no data still goes
        /// through the normal constructor and ends up with a null view.
        /// </summary>
        public DxDiffuseTexture CreateDiffuseTexture(LCTexture texture) =>
            null != texture
                ? new DxDiffuseTexture(_device, texture)
                : DxDiffuseTexture.Default(_device);
        public DxBumpTexture CreateBumpTexture(LCTexture texture) =>
            new DxBumpTexture(_device, texture);


        public DxOpaqueTexture CreateOpaqueTexture(LCTexture texture) =>
            null != texture
                ? new DxOpaqueTexture(_device, texture)
                : DxOpaqueTexture.Default(_device);

        public DxSpecularTexture CreateSpecularTexture(LCTexture texture) =>
            new DxSpecularTexture(_device, texture);

        public static DxMaterial CreateMaterial(LCMaterial material, DxDiffuseTexture diffuseTexture, DxOpaqueTexture opacityTexture, DxSpecularTexture specularTexture = null, DxBumpTexture bumpTexture = null) =>
            new DxMaterial(material, diffuseTexture, opacityTexture, specularTexture, bumpTexture);

        public static DxShadowData CreateShadowData(LCMesh mesh) => new DxShadowData(mesh);
    }
}
