using System.Numerics;

namespace AlbeDor.Engine3D.Renderer.Resources
{
    public partial class PickableMesh
    {
        /// <summary>
        /// World-space box that encloses the mesh bounds moved by the instance transform.
        /// </summary>
        public AlbeDor.Mathematics.BoundingBox GetInclusiveBoundingBox(Matrix4x4 instanceTransform) {
            return _bounds.GetInclusiveBox(instanceTransform);
        }
    }
}
