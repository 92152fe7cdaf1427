/*
 * Holds a fixed-length array of diffuse textures whose slots are filled by index and compared as a
 * whole. Two sets holding the same textures in the same slots count as equal and hash alike.
 */
using System;
using System.Linq;
using AlbeDor.Global;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.Resources
{
    public class DxDiffuseTextureSet
    {
        private readonly DxDiffuseTexture[] _textures;

        public DxDiffuseTextureSet(int numberOfTextures) =>
            _textures = new DxDiffuseTexture[numberOfTextures];

        /// <summary>
        /// An index outside 0..Count-1 is ignored without error, and slots never set stay null.
        /// </summary>
        public void SetTexture(int index, DxDiffuseTexture texture)
        {
            if (index < 0 || index >= _textures.Length)
                return;
            _textures[index] = texture;
        }

        public int GetCount() => _textures.Length;

        /// <summary>
        /// Returns null for an out-of-range index as well as for an empty slot.
        /// </summary>
        public DxDiffuseTexture GetTexture(int index)
        {
            return index < 0 || index >= _textures.Length ? null : _textures[index];
        }

        /// <summary>
        /// Each slot contributes its texture's hash, or 0 when empty, and Helper.GetArrayHashCode
        /// combines them in slot order.
        /// </summary>
        public override int GetHashCode()
        {
            var hashes = _textures.Select(h => h?.GetHashCode() ?? 0).ToArray();
            return Helper.GetArrayHashCode(hashes);
        }

        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;
            if (obj == this)
                return true;
            if (!(obj is DxDiffuseTextureSet hashSet))
                return false;
            if (GetCount() != hashSet.GetCount())
                return false;
            for (var i = 0; i < GetCount(); i++)
            {
                var a = _textures[i];
                var b = hashSet.GetTexture(i);
                // The texture classes shown do not override Equals, so two slots match only when
                // they hold the same instance or are both null.
                if (!object.Equals(a, b))
                    return false;
            }
            return true;
        }
    }
}
