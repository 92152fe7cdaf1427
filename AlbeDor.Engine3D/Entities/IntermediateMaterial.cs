/*
 * Takes a snapshot of an EngineMaterial's colors, shininess, key color and diffuse texture
 * settings. The texture path is carried only when the engine material reports its texture as
 * dirty. Building the snapshot clears that flag on the source, so a later snapshot of the same
 * material carries a null path until the texture is marked dirty again.
 */
using AlbeDor.CommonEntities.Enums;
using System.Numerics;

namespace AlbeDor.Engine3D.Entities
{
    public class IntermediateMaterial
    {
        public Vector4 Ambient { get; private set; }

        public Vector4 Diffuse { get; private set; }

        public Vector4 Specular { get; private set; }

        public float Shiness { get; private set; }

        public Vector4 KeyColor { get; private set; }

        public string DiffuseTexture { get; private set; }

        public int DiffuseTextureId { get; private set; }

        public SamplingType DiffuseTextureSamplingType { get; private set; }

        public bool DirtyTexture { get; private set; }

        public void Cleanup()
        {
            Ambient = Vector4.Zero;
            Diffuse = Vector4.Zero;
            Specular = Vector4.Zero;
            Shiness = 0.0f;
            KeyColor = Vector4.Zero;
            DirtyTexture = false;
            DiffuseTexture = null;
            DiffuseTextureSamplingType = default;
        }

        private IntermediateMaterial(Vector4 ambient, Vector4 diffuse, Vector4 specular, float shiness,
            Vector4 keyColor, string diffuseTexture, int diffuseTextureId, SamplingType diffuseTextureSamplingType, bool dirtyTexture)
        {
            Ambient = ambient;
            Diffuse = diffuse;
            Specular = specular;
            Shiness = shiness;

            KeyColor = keyColor;

            DirtyTexture = dirtyTexture;
            DiffuseTexture = null;
            DiffuseTextureId = diffuseTextureId;
            // When the flag is false DiffuseTexture stays null, while DiffuseTextureId is copied
            // either way.
            if (DirtyTexture)
            {
                DiffuseTexture = diffuseTexture;
            }
            DiffuseTextureSamplingType = diffuseTextureSamplingType;
            diffuseTexture = null;
        }

        public IntermediateMaterial(EngineMaterial engineMaterial)
            : this(engineMaterial.Ambient,
            engineMaterial.Diffuse,
            engineMaterial.Specular,
            engineMaterial.Shiness,
            engineMaterial.KeyColor,
            engineMaterial.DiffuseTexture,
            engineMaterial.DiffuseTextureId,
            engineMaterial.DiffuseTextureSamplingType,
            engineMaterial.DirtyTexture)
        {
            // This runs after the chained constructor has read DirtyTexture; clearing the flag
            // before that read would make every snapshot drop the texture path.
            engineMaterial.SetTextureDirty(false);
        }
    }
}
