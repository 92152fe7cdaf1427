/*
 * Packs a material's colors, shininess and diffuse sampling mode together with its GPU textures
 * for rendering, forcing every color's alpha to 1. The material takes ownership of the textures
 * handed to it: disposing it disposes all four, and any of them may be null. Equality and hashing
 * use the source material's Id.
 */
using System;
using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.Resources
{
    public class DxMaterial : IDisposable
    {
        private readonly int _id;

        public Vector4 Ambient { get; }
        public Vector4 Diffuse { get; }
        public Vector4 Specular { get; }
        public float Shiness { get; }
        public Vector4 KeyColor { get; }
        public SamplingType DiffuseTextureSamplingType { get; }

        public DxDiffuseTexture DiffuseTexture { get; }
        public DxOpaqueTexture OpacityTexture { get; }
        public DxSpecularTexture SpecularTexture { get; }
        public DxBumpTexture BumpTexture { get; }

        public DxMaterial(LCMaterial material, DxDiffuseTexture diffuseTexture, DxOpaqueTexture opacityTexture, DxSpecularTexture specularTexture = null, DxBumpTexture bumpTexture = null)
        {
            // 设置A通道为1，使有材质颜色不受透明度影响
            var ambient = material.Ambient; ambient.W = 1; Ambient = ambient;
            // Vector4 is a value type, so each color is copied into a local and its W changed
            // there, while the source LCMaterial keeps its own alpha.
            var diffuse = material.Diffuse; diffuse.W = 1; Diffuse = diffuse;
            var specular = material.Specular; specular.W = 1; Specular = specular;
            Shiness = material.Shiness;
            // 设置A通道为1，使有材质颜色不受透明度影响
            var keyColor = LCMaterial.DefaultKeyColor; keyColor.W = 1; KeyColor = keyColor;
            // The sampling type is read from the diffuse texture only when HasDiffuseTextures
            // reports one; otherwise LCMaterial.DefaultSamplingType is used. The key color above
            // likewise ignores the material and always uses the default.
            DiffuseTextureSamplingType = material.HasDiffuseTextures() ? material.DiffuseTexture.GetSamplingType() : LCMaterial.DefaultSamplingType;
            DiffuseTexture = diffuseTexture;
            OpacityTexture = opacityTexture;
            SpecularTexture = specularTexture;
            BumpTexture = bumpTexture;

            _id = material.Id;
        }

        public override int GetHashCode() => _id;

        /// <summary>
        /// Null or a non-DxMaterial gives false, and any DxMaterial with the same material Id is
        /// equal, even with different textures.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is DxMaterial other))
                return false;
            return _id == other._id;
        }

        private void ReleaseUnmanagedResources()
        {
            // Free Unmanaged Objects
        }

        /// <summary>
        /// Textures are disposed only on the explicit Dispose path. A texture also held elsewhere
        /// has a disposed view after this runs.
        /// </summary>
        private void Dispose(bool disposing)
        {
            ReleaseUnmanagedResources();
            if (!disposing)
                return;
            // Free Managed Objects, so here we will release all reference to dispose object
            DiffuseTexture?.Dispose();
            OpacityTexture?.Dispose();
            SpecularTexture?.Dispose();
            BumpTexture?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~DxMaterial() { Dispose(false); }
    }
}
