/*
 * Extension methods that convert Assimp math, colour and primitive values into System.Numerics and
 * engine types for the importer converters.
 */
using AlbeDor.CommonEntities.Enums;
using System;

namespace AlbeDor.Core.Services.Importer
{
    public static class Helpers
    {
        internal static System.Numerics.Matrix4x4 ToMatrix4X4(this Assimp.Matrix4x4 mat)
        {
            // Row A fills the first row of the constructor; Transpose then makes it the first
            // column. The result is the transpose of the Assimp layout, so a translation stored in
            // A4, B4, C4 ends up in M41, M42, M43.
            return System.Numerics.Matrix4x4.Transpose(new System.Numerics.Matrix4x4(
                mat.A1, mat.A2, mat.A3, mat.A4,
                mat.B1, mat.B2, mat.B3, mat.B4,
                mat.C1, mat.C2, mat.C3, mat.C4,
                mat.D1, mat.D2, mat.D3, mat.D4));
        }

        internal static System.Numerics.Vector3 ToVector3(this Assimp.Vector3D vec)
        {
            return new System.Numerics.Vector3(vec.X, vec.Y, vec.Z);
        }

        internal static System.Numerics.Vector4 ToVector4(this Assimp.Color4D color)
        {
            return new System.Numerics.Vector4(color.R, color.G, color.B, color.A);
        }

        internal static PrimitiveTypes ToPrimitiveType(this Assimp.PrimitiveType type)
        {
            switch (type)
            {
                case Assimp.PrimitiveType.Point: return PrimitiveTypes.PointList;
                case Assimp.PrimitiveType.Line: return PrimitiveTypes.LineList;
                case Assimp.PrimitiveType.Triangle: return PrimitiveTypes.TriangleList;

                // Any value other than the three single types throws, including Polygon or a
                // combination of flags.
                default:
                    throw new Exception($"Model::AddVertexData(): Unknown primitive type");
            }
        }
    }
}
