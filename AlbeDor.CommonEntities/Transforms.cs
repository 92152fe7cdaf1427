/*
 * Holds an object's position, rotation quaternion and scale as public fields, and converts them to
 * and from a System.Numerics matrix and a text form. ToString writes three space-separated groups
 * of ';'-joined numbers, which the string constructor splits apart again. The matrix constructor
 * decomposes the matrix instead. Clone and GetOffsetTransform return new instances and leave the
 * source unchanged.
 */
using AlbeDor.Mathematics;
using static System.Math;
using static System.Numerics.Matrix4x4;
using Vector3 = System.Numerics.Vector3;
using Quaternion = System.Numerics.Quaternion;

namespace AlbeDor.CommonEntities
{
    public class Transforms
    {
        public Vector3 Position;
        public Quaternion Orientation;
        public Vector3 Scale;

        /// <summary>
        /// All fields zero, for object initializers.
        /// </summary>
        public Transforms()
        {
        }

        public Transforms(Vector3 position, Quaternion orientation, Vector3 scale)
        {
            Position = position;
            Orientation = orientation;
            Scale = scale;
        }
        public Transforms(string info)
        {
            // Null or empty text leaves every field zero, including Scale and the quaternion,
            // which is then not the identity.
            if (string.IsNullOrEmpty(info))
                return;

            // Groups are split on '_' if any underscore is present, otherwise on spaces. For
            // example, "1;2;3 0;0;0;1 1;1;1" holds the position, then the X;Y;Z;W rotation, then
            // the scale.
            var split = info.Split(info.Contains("_") ? '_' : ' ');

            var pos = split[0];
            var orient = split[1];
            var sc = split[2];

            var position_s = pos.Split(';');
            var positionX = LCMath.ParseFloat(position_s[0]);
            var positionY = LCMath.ParseFloat(position_s[1]);
            var positionZ = LCMath.ParseFloat(position_s[2]);
            Position = new Vector3(positionX, positionY, positionZ);

            var orient_s = orient.Split(';');

            var orientX = LCMath.ParseFloat(orient_s[0]);
            var orientY = LCMath.ParseFloat(orient_s[1]);
            var orientZ = LCMath.ParseFloat(orient_s[2]);
            var orientW = LCMath.ParseFloat(orient_s[3]);
            Orientation = new Quaternion(orientX, orientY, orientZ, orientW);

            var sc_s = sc.Split(';');
            var scaleX = LCMath.ParseFloat(sc_s[0]);
            var scaleY = LCMath.ParseFloat(sc_s[1]);
            var scaleZ = LCMath.ParseFloat(sc_s[2]);
            Scale = new Vector3(scaleX, scaleY, scaleZ);
        }

        public Transforms(System.Numerics.Matrix4x4 matrix)
        {
            SetMatrix(matrix);
        }

        void SetMatrix(System.Numerics.Matrix4x4 matrix)
        {
            // Decompose writes all three fields through out parameters. When it reports failure,
            // only Orientation is reset to identity, and Scale and Position keep whatever it
            // wrote.
            if (!Decompose(matrix, out Scale, out Orientation, out Position))
            {
                Orientation = Quaternion.Identity;
            }
        }
    
        public static Transforms Identity() => new(Vector3.Zero, Quaternion.Identity, Vector3.One);
        public System.Numerics.Matrix4x4 GetMatrix()
        {
            var scaleMatrix = CreateScale(Scale);
            var rotationMatrix = CreateFromQuaternion(Orientation);
            var translationMatrix = CreateTranslation(Position);
            // System.Numerics uses row vectors, so this product scales first, then rotates, then
            // translates.
            return scaleMatrix * rotationMatrix * translationMatrix;
        }
        public Transforms GetOffsetTransform(Vector3 positionOffset)
        {
            // The offset is rotated into the object's frame but not scaled. For example, offset
            // (1,0,0) under a 90° turn about Z moves the position by (0,1,0).
            var newPosition = Position + Vector3.Transform(positionOffset, CreateFromQuaternion(Orientation));
            return new Transforms(newPosition, Orientation, Scale);
        }

        /// <summary>
        /// Vector3 and Quaternion are structs, so the copy shares no state with this instance.
        /// </summary>
        public Transforms Clone() => new(Position, Orientation, Scale);

        public override string ToString()
        {
            var posStr = LCMath.ToStr(Position, ";");
            var orientStr =LCMath.ToStr(Orientation, ";");
            var scaleStr = LCMath.ToStr(Scale, ";");

            return $"{posStr} {orientStr} {scaleStr}";
        }
    }
}
