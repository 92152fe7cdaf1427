using System.Numerics;

namespace AlbeDor.Mathematics
{
    /// <summary>
    /// A half-line from Position along Direction.
    /// </summary>
    public readonly struct Ray
    {
        public readonly Vector3 Position;

        public readonly Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction)
        {
            Position = position;
            Direction = direction;
        }

        /// <summary>
        /// The ray in the space the matrix maps into: the position as a point, the direction
        /// without translation and normalized again, so distances along the result are lengths
        /// in that space.
        /// </summary>
        public Ray Transform(ref Matrix4x4 matrix)
        {
            return new Ray(Vector3.Transform(Position, matrix),
                Vector3.Normalize(Vector3.TransformNormal(Direction, matrix)));
        }

        /// <summary>
        /// False when a component is NaN or infinite, or the direction has no length.
        /// </summary>
        public bool IsValid()
        {
            return LCMath.IsValid(Position) && LCMath.IsValid(Direction) && Direction.LengthSquared() > 0f;
        }

        /// <summary>
        /// The ray from the same position the opposite way.
        /// </summary>
        public Ray GetReverse()
        {
            return new Ray(Position, -Direction);
        }
    }
}
