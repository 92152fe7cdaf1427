/*
 * Carries no data: the constructor ignores the mesh, Dispose does nothing, every instance hashes
 * to 0 and any two instances compare equal.
 */
using System;
using AlbeDor.CommonEntities.Cache;
#nullable disable
namespace AlbeDor.Engine3D.Renderer.Resources
{
    public class DxShadowData : IDisposable
    {
        public DxShadowData(LCMesh mesh) {}

        public override int GetHashCode() => 0;

        public override bool Equals(object obj)
        {
            if (null == obj)
                return false;
            if (obj == this)
                return true;
            if (!(obj is DxShadowData))
                return false;
            return true;
        }
        public void Dispose() {}
    }
}
