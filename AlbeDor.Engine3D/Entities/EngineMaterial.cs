using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities.Settings;

namespace AlbeDor.Engine3D.Entities
{
    /// <summary>
    /// Material of an entity's drawing data. A new texture path raises DirtyTexture until a copy is
    /// taken (IntermediateMaterial), so the renderer reloads the texture only after a change.
    /// </summary>
    public class EngineMaterial
    {
        public Vector4 Ambient { get; private set; } = ColorSettings.DefaultModelAmbient;

        public Vector4 Diffuse { get; private set; } = ColorSettings.DefaultModelDiffuse;

        public Vector4 Specular { get; private set; } = ColorSettings.DefaultModelSpecular;

        public float Shiness { get; private set; } = ColorSettings.DefaultShiness;

        public Vector4 KeyColor { get; private set; } = ColorSettings.DefaultKeyColor;

        /// <summary>
        /// Path of the diffuse texture file; empty for none.
        /// </summary>
        public string DiffuseTexture { get; private set; } = string.Empty;

        public int DiffuseTextureId { get; private set; }

        public SamplingType DiffuseTextureSamplingType { get; private set; } = SamplingType.Linear;

        public bool DirtyTexture { get; private set; }

        public void SetDiffuseTexture(string diffuseTexture)
        {
            diffuseTexture ??= string.Empty;
            if (diffuseTexture == DiffuseTexture)
            {
                return;
            }

            DiffuseTexture = diffuseTexture;
            DiffuseTextureId = diffuseTexture.Length == 0 ? 0 : diffuseTexture.GetHashCode();
            DirtyTexture = true;
        }

        public void SetTextureDirty(bool dirtyTexture)
        {
            DirtyTexture = dirtyTexture;
        }
    }
}
