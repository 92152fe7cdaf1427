using System.Numerics;

namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Three vertices; the face normal follows the winding V1→V2→V3.
    /// </summary>
    public class Triangle
    {
        public Vector3 V1 { get; }

        public Vector3 V2 { get; }

        public Vector3 V3 { get; }

        public Triangle(Vector3 v1, Vector3 v2, Vector3 v3)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
        }

        /// <summary>
        /// The same triangle with every vertex moved by the matrix.
        /// </summary>
        public Triangle Transform(ref Matrix4x4 matrix)
        {
            return new Triangle(Vector3.Transform(V1, matrix), Vector3.Transform(V2, matrix), Vector3.Transform(V3, matrix));
        }

        /// <summary>
        /// A degenerate triangle with all three vertices at the origin.
        /// </summary>
        public static Triangle Default { get; } = new Triangle(Vector3.Zero, Vector3.Zero, Vector3.Zero);
    }
}
