using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;

namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Number, angle and vector helpers shared by the model, the engine and the file formats.
    /// Floats are written and read with the invariant culture; vector components are joined with
    /// ';'.
    /// </summary>
    public static class LCMath
    {
        public const float HalfPi = MathF.PI / 2f;

        private const string VectorSeparator = ";";

        #region Numbers

        /// <summary>
        /// Reads a float written with either '.' or ',' as the decimal mark, whatever the current
        /// culture; "1,5" and "1.5" both give 1.5. Text that is no number throws FormatException.
        /// </summary>
        public static float ParseFloat(string value)
        {
            return float.Parse(value.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Invariant text of the value, the form ParseFloat reads back.
        /// </summary>
        public static string FloatToString(this float value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static bool IsZero(this float value)
        {
            return MathF.Abs(value) < Utilities.Epsilon;
        }

        public static bool NearEqual(float a, float b)
        {
            return IsZero(a - b);
        }

        public static bool NearEqual(Vector3 a, Vector3 b)
        {
            return NearEqual(a.X, b.X) && NearEqual(a.Y, b.Y) && NearEqual(a.Z, b.Z);
        }

        /// <summary>
        /// The value held within [min, max].
        /// </summary>
        public static T Clamped<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0) return min;
            if (value.CompareTo(max) > 0) return max;
            return value;
        }

        public static float ToRadians(float degrees)
        {
            return degrees * (MathF.PI / 180f);
        }

        public static float ToDegrees(this float radians)
        {
            return radians * (180f / MathF.PI);
        }

        #endregion

        #region Vectors

        /// <summary>
        /// False when any component is NaN or infinite.
        /// </summary>
        public static bool IsValid(Vector3 vector)
        {
            return float.IsFinite(vector.X) && float.IsFinite(vector.Y) && float.IsFinite(vector.Z);
        }

        /// <summary>
        /// Unit normal of the triangle p1, p2, p3 by the winding p1→p2→p3.
        /// </summary>
        public static Vector3 GetNormal(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            return Vector3.Normalize(Vector3.Cross(p2 - p1, p3 - p1));
        }

        /// <summary>
        /// Arithmetic mean of the vectors; an empty sequence gives Vector3.Zero.
        /// </summary>
        public static Vector3 Average(this IEnumerable<Vector3> vectors)
        {
            var sum = Vector3.Zero;
            var count = 0;
            foreach (var v in vectors)
            {
                sum += v;
                count++;
            }
            return count == 0 ? Vector3.Zero : sum / count;
        }

        public static string ToStr(this Vector3 vector, string separator)
        {
            return string.Join(separator, vector.X.FloatToString(), vector.Y.FloatToString(), vector.Z.FloatToString());
        }

        public static string ToStr(this Quaternion quaternion, string separator)
        {
            return string.Join(separator, quaternion.X.FloatToString(), quaternion.Y.FloatToString(),
                quaternion.Z.FloatToString(), quaternion.W.FloatToString());
        }

        public static string Vector2ToString(Vector2 vector)
        {
            return string.Join(VectorSeparator, vector.X.FloatToString(), vector.Y.FloatToString());
        }

        public static string Vector3ToString(Vector3 vector)
        {
            return vector.ToStr(VectorSeparator);
        }

        public static string Vector4ToString(Vector4 vector)
        {
            return string.Join(VectorSeparator, vector.X.FloatToString(), vector.Y.FloatToString(),
                vector.Z.FloatToString(), vector.W.FloatToString());
        }

        /// <summary>
        /// Reads the text of Vector2ToString; each component goes through ParseFloat.
        /// </summary>
        public static Vector2 ToVector2(this string value)
        {
            var parts = value.Split(VectorSeparator);
            return new Vector2(ParseFloat(parts[0]), ParseFloat(parts[1]));
        }

        /// <summary>
        /// Reads the text of Vector3ToString; each component goes through ParseFloat.
        /// </summary>
        public static Vector3 ToVector3(this string value)
        {
            var parts = value.Split(VectorSeparator);
            return new Vector3(ParseFloat(parts[0]), ParseFloat(parts[1]), ParseFloat(parts[2]));
        }

        /// <summary>
        /// Reads the text of Vector4ToString; each component goes through ParseFloat.
        /// </summary>
        public static Vector4 ToVector4(this string value)
        {
            var parts = value.Split(VectorSeparator);
            return new Vector4(ParseFloat(parts[0]), ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3]));
        }

        #endregion

        #region Rotations

        public static Matrix4x4 Inverse(this Matrix4x4 matrix)
        {
            Matrix4x4.Invert(matrix, out var result);
            return result;
        }

        public static Matrix4x4 ToMatrix4X4(this Quaternion quaternion)
        {
            return Matrix4x4.CreateFromQuaternion(quaternion);
        }

        /// <summary>
        /// Angles in radians about the X, Y and Z axes; ToQuaternion turns them back into the same
        /// rotation.
        /// </summary>
        public static Vector3 ToEulerAngles(this Quaternion q)
        {
            // Quaternion.CreateFromYawPitchRoll turns about Z, then X, then Y; the angle about X
            // comes out first, and at ±90° about X the turn about Z is folded into the one about Y.
            float sinX = 2f * (q.W * q.X - q.Y * q.Z);
            if (MathF.Abs(sinX) >= 1f - Utilities.Epsilon)
            {
                float x = MathF.CopySign(HalfPi, sinX);
                float y = 2f * MathF.Atan2(q.Y, q.W);
                return new Vector3(x, y, 0f);
            }
            return new Vector3(
                MathF.Asin(sinX),
                MathF.Atan2(2f * (q.W * q.Y + q.X * q.Z), 1f - 2f * (q.X * q.X + q.Y * q.Y)),
                MathF.Atan2(2f * (q.W * q.Z + q.X * q.Y), 1f - 2f * (q.X * q.X + q.Z * q.Z)));
        }

        /// <summary>
        /// The rotation of the angles (radians) about the X, Y and Z axes that ToEulerAngles gives.
        /// </summary>
        public static Quaternion ToQuaternion(this Vector3 eulerAngles)
        {
            return Quaternion.CreateFromYawPitchRoll(eulerAngles.Y, eulerAngles.X, eulerAngles.Z);
        }

        /// <summary>
        /// Yaw (X) and pitch (Y) in radians, in the order Quaternion.CreateFromYawPitchRoll takes
        /// them, that turn +Z onto the direction; roll (Z) is 0. A further quarter turn of pitch
        /// turns +Y onto it instead.
        /// </summary>
        public static Vector3 ToEulerAngles(Vector3 direction)
        {
            direction = Vector3.Normalize(direction);
            float yaw = MathF.Atan2(direction.X, direction.Z);
            float pitch = MathF.Asin(Math.Clamp(-direction.Y, -1f, 1f));
            return new Vector3(yaw, pitch, 0f);
        }

        /// <summary>
        /// Orientation that turns +Z onto the direction after a turn of pitchOffset radians about
        /// X; a pitchOffset of π/2 turns +Y onto it, -π/2 turns -Y onto it.
        /// </summary>
        public static Quaternion GetOrientation(Vector3 direction, float pitchOffset)
        {
            var angles = ToEulerAngles(direction);
            return Quaternion.CreateFromYawPitchRoll(angles.X, angles.Y + pitchOffset, angles.Z);
        }

        /// <summary>
        /// Shortest rotation that turns the direction from onto the direction to.
        /// </summary>
        public static Quaternion GetRotationBetween(Vector3 to, Vector3 from)
        {
            from = Vector3.Normalize(from);
            to = Vector3.Normalize(to);
            float dot = Math.Clamp(Vector3.Dot(from, to), -1f, 1f);
            var axis = Vector3.Cross(from, to);
            if (axis.LengthSquared() < Utilities.Epsilon)
            {
                if (dot > 0f)
                {
                    return Quaternion.Identity;
                }
                // Opposite directions: a half turn about any axis square to from.
                axis = Vector3.Cross(from, Vector3.UnitX);
                if (axis.LengthSquared() < Utilities.Epsilon)
                {
                    axis = Vector3.Cross(from, Vector3.UnitY);
                }
            }
            return Quaternion.CreateFromAxisAngle(Vector3.Normalize(axis), MathF.Acos(dot));
        }

        #endregion

        #region Plane angles and ellipses

        /// <summary>
        /// Signed angle in radians from a to b, in (-π, π]; positive counter-clockwise.
        /// </summary>
        public static float GetAngle(Vector2 a, Vector2 b)
        {
            return MathF.Atan2(a.X * b.Y - a.Y * b.X, Vector2.Dot(a, b));
        }

        /// <summary>
        /// Quadrant (1 to 4) of the angle in radians, taken modulo 2π: [0, π/2) is 1, [π/2, π) is
        /// 2, [π, 3π/2) is 3 and [3π/2, 2π) is 4.
        /// </summary>
        public static int GetAngleSquareIndex(float angle)
        {
            double a = angle % (2 * Math.PI);
            if (a < 0) a += 2 * Math.PI;
            return Math.Min((int)(a / (Math.PI / 2)), 3) + 1;
        }

        /// <summary>
        /// Point (a·cos t, b·sin t) of the ellipse with semi-axis a along X and b along Y.
        /// </summary>
        public static Vector2 GetEllipsePoint(double a, double b, double t)
        {
            return new Vector2((float)(a * Math.Cos(t)), (float)(b * Math.Sin(t)));
        }

        /// <summary>
        /// Length of the arc of GetEllipsePoint from parameter start over sweep (radians), by
        /// Simpson's rule; a negative sweep gives the same length as the positive one.
        /// </summary>
        public static double GetEllipseArcLength(double a, double b, double start, double sweep)
        {
            const int Steps = 64;
            double h = sweep / Steps;
            double sum = 0;
            for (int i = 0; i <= Steps; i++)
            {
                double t = start + i * h;
                double speed = Math.Sqrt(a * a * Math.Sin(t) * Math.Sin(t) + b * b * Math.Cos(t) * Math.Cos(t));
                double weight = (i == 0 || i == Steps) ? 1 : (i % 2 == 1 ? 4 : 2);
                sum += weight * speed;
            }
            return Math.Abs(sum * h / 3);
        }

        #endregion
    }

    /// <summary>
    /// LCMath.ToRadians in extension form; LCMath keeps the plain form so that it can also be
    /// imported with "using static".
    /// </summary>
    public static class LCMathExtensions
    {
        public static float ToRadians(this float degrees)
        {
            return LCMath.ToRadians(degrees);
        }
    }
}
