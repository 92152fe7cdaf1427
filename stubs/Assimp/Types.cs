// Stand-in for the AssimpNet library (its native Assimp is not served by any registry): a small reader
// of Wavefront OBJ models with MTL colours, written from this project's callers and the OBJ/MTL formats.
namespace Assimp
{
    public struct Vector3D
    {
        public float X, Y, Z;

        public Vector3D(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public struct Color4D
    {
        public float R, G, B, A;

        public Color4D(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }
    }

    public struct Quaternion
    {
        public float W, X, Y, Z;

        public Quaternion(float w, float x, float y, float z)
        {
            W = w;
            X = x;
            Y = y;
            Z = z;
        }

        public void Normalize()
        {
            float length = MathF.Sqrt(W * W + X * X + Y * Y + Z * Z);
            if (length > 0)
            {
                W /= length;
                X /= length;
                Y /= length;
                Z /= length;
            }
        }
    }

    /// <summary>
    /// Row-major 4x4 matrix for column vectors: A1..A4 is the first row and the translation sits in
    /// A4, B4, C4.
    /// </summary>
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float A1, A2, A3, A4;
        public float B1, B2, B3, B4;
        public float C1, C2, C3, C4;
        public float D1, D2, D3, D4;

        public Matrix4x4(float a1, float a2, float a3, float a4, float b1, float b2, float b3, float b4,
            float c1, float c2, float c3, float c4, float d1, float d2, float d3, float d4)
        {
            A1 = a1; A2 = a2; A3 = a3; A4 = a4;
            B1 = b1; B2 = b2; B3 = b3; B4 = b4;
            C1 = c1; C2 = c2; C3 = c3; C4 = c4;
            D1 = d1; D2 = d2; D3 = d3; D4 = d4;
        }

        public static Matrix4x4 Identity => new Matrix4x4(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

        private float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return A1; case 1: return A2; case 2: return A3; case 3: return A4;
                    case 4: return B1; case 5: return B2; case 6: return B3; case 7: return B4;
                    case 8: return C1; case 9: return C2; case 10: return C3; case 11: return C4;
                    case 12: return D1; case 13: return D2; case 14: return D3; default: return D4;
                }
            }
        }

        /// <summary>
        /// The product is b x a, so a * b applies a first and then b (left to right).
        /// </summary>
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var m = new float[16];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    float sum = 0;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += b[row, k] * a[k, column];
                    }
                    m[row * 4 + column] = sum;
                }
            }
            return new Matrix4x4(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
        }

        public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.Equals(b);

        public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !a.Equals(b);

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (this[i / 4, i % 4] != other[i / 4, i % 4]) return false;
            }
            return true;
        }

        public override bool Equals(object obj) => obj is Matrix4x4 other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(A1 + B2 + C3 + D4, A4, B4, C4);

        /// <summary>
        /// Splits an affine matrix into scale (column lengths), rotation and translation.
        /// </summary>
        public void Decompose(out Vector3D scaling, out Quaternion rotation, out Vector3D translation)
        {
            translation = new Vector3D(A4, B4, C4);
            float sx = MathF.Sqrt(A1 * A1 + B1 * B1 + C1 * C1);
            float sy = MathF.Sqrt(A2 * A2 + B2 * B2 + C2 * C2);
            float sz = MathF.Sqrt(A3 * A3 + B3 * B3 + C3 * C3);
            float determinant = A1 * (B2 * C3 - B3 * C2) - A2 * (B1 * C3 - B3 * C1) + A3 * (B1 * C2 - B2 * C1);
            if (determinant < 0)
            {
                sx = -sx;
                sy = -sy;
                sz = -sz;
            }
            scaling = new Vector3D(sx, sy, sz);

            // A zero-length column is replaced here by its unit axis, whereas Assimp leaves that
            // row as zeros before building the rotation, so a matrix with a zero scale can give a
            // different quaternion.
            float m11 = sx != 0 ? A1 / sx : 1, m12 = sy != 0 ? A2 / sy : 0, m13 = sz != 0 ? A3 / sz : 0;
            float m21 = sx != 0 ? B1 / sx : 0, m22 = sy != 0 ? B2 / sy : 1, m23 = sz != 0 ? B3 / sz : 0;
            float m31 = sx != 0 ? C1 / sx : 0, m32 = sy != 0 ? C2 / sy : 0, m33 = sz != 0 ? C3 / sz : 1;
            float trace = m11 + m22 + m33;
            if (trace > 0)
            {
                float s = MathF.Sqrt(trace + 1) * 2;
                rotation = new Quaternion(0.25f * s, (m32 - m23) / s, (m13 - m31) / s, (m21 - m12) / s);
            }
            else if (m11 > m22 && m11 > m33)
            {
                float s = MathF.Sqrt(1 + m11 - m22 - m33) * 2;
                rotation = new Quaternion((m32 - m23) / s, 0.25f * s, (m12 + m21) / s, (m13 + m31) / s);
            }
            else if (m22 > m33)
            {
                float s = MathF.Sqrt(1 + m22 - m11 - m33) * 2;
                rotation = new Quaternion((m13 - m31) / s, (m12 + m21) / s, 0.25f * s, (m23 + m32) / s);
            }
            else
            {
                float s = MathF.Sqrt(1 + m33 - m11 - m22) * 2;
                rotation = new Quaternion((m21 - m12) / s, (m13 + m31) / s, (m23 + m32) / s, 0.25f * s);
            }
        }
    }
}
