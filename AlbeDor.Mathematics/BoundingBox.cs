using System;
using System.Collections.Generic;
using System.Numerics;
using System.Text;

namespace AlbeDor.Mathematics
{
    /// <summary>
    /// Defines an axis-aligned bounding box (AABB).
    /// A bounding box provides two points in 3D space that
    /// define the size of the box, which is always aligned
    /// with the X, Y and Z axes. The bounding box is defined
    /// by a minimum and maximum extent in each of the three 
    /// dimensions.
    /// </summary>
    public readonly struct BoundingBox
        : IEquatable<BoundingBox>
    {
        public readonly Vector3 Minimum;

        public readonly Vector3 Maximum;

        #region Constructors

        /// <summary>
        /// Creates an instance of <see cref="BoundingBox"/>.
        /// </summary>
        /// <param name="minimum">Min point</param>
        /// <param name="maximum">Max pont</param>
        public BoundingBox(Vector3 minimum, Vector3 maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// Creates an instance of <see cref="BoundingBox"/>.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <exception cref="System.ArgumentNullException">points</exception>
        public BoundingBox(Vector3[] points)
        {
            // Only a null array throws; an empty array is accepted and yields the inverted box
            // described below.
            if (points == null)
            {
                throw new System.ArgumentNullException("points");
            }

            // Seeds start inverted (min at float.MaxValue, max at float.MinValue) so the first
            // point always replaces both. With an empty array nothing replaces them, and the box
            // stays inverted with Minimum greater than Maximum on every axis.
            Vector3 min = new Vector3(float.MaxValue);
            Vector3 max = new Vector3(float.MinValue);

            foreach (Vector3 vec in points)
            {
                min = Vector3.Min(min, vec);
                max = Vector3.Max(max, vec);
            }

            Minimum = min;
            Maximum = max;
        }

        /// <summary>
        /// Creates an instance of <see cref="BoundingBox"/>.
        /// </summary>
        public BoundingBox(Vector3 v1, Vector3 v2, Vector3 v3)
        {
            // Same inverted seeds as the array constructor, so the three points may come in any
            // order; e.g. (1,5,0), (3,2,4), (2,2,2) give Minimum (1,2,0) and Maximum (3,5,4).
            Vector3 min = new Vector3(float.MaxValue);
            Vector3 max = new Vector3(float.MinValue);

            min = Vector3.Min(min, v1);
            max = Vector3.Max(max, v1);

            min = Vector3.Min(min, v2);
            max = Vector3.Max(max, v2);

            min = Vector3.Min(min, v3);
            max = Vector3.Max(max, v3);

            Minimum = min;
            Maximum = max;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Check whether the box contains the provided vector.
        /// </summary>
        /// <param name="point">The vector to check.</param>
        /// <returns>Whether the box contains the provided vector.</returns>
        public bool Contains(Vector3 point)
        {
            // Bounds are inclusive, so points on a face, edge or corner count as contained. An
            // inverted box contains no point.
            return point.X >= Minimum.X && point.Y >= Minimum.Y && point.Z >= Minimum.Z &&
                point.X <= Maximum.X && point.Y <= Maximum.Y && point.Z <= Maximum.Z;
        }

        /// <summary>
        /// Check whether the provided bounding box is entirely inside the current bounding box.
        /// </summary>
        /// <param name="box">The bounding box to check.</param>
        /// <returns>Whether the provided bounding box is entirely inside the current bounding box.</returns>
        public bool Contains(BoundingBox box)
        {
            // Touching faces still count as inside, and every box contains itself.
            return (Minimum.X <= box.Minimum.X && box.Maximum.X <= Maximum.X) &&
                (Minimum.Y <= box.Minimum.Y && box.Maximum.Y <= Maximum.Y) &&
                (Minimum.Z <= box.Minimum.Z && box.Maximum.Z <= Maximum.Z);
        }

        /// <summary>
        /// get the size of the box
        /// </summary>
        public Vector3 GetSize()
        {
            return Maximum - Minimum;
        }

        /// <summary>
        /// get the center point of the box
        /// </summary>
        public Vector3 GetCenter()
        {
            // Midpoint per axis; e.g. (0,2,4) and (2,4,8) give (1,3,6).
            return (Maximum + Minimum) * 0.5f;
        }

        /// <summary>
        /// get the 8 corners
        /// </summary>
        public Vector4[] GetVertices()
        {
            // W is 1 so the corners act as positions under a 4x4 transform. Indices 0 to 3 lie on
            // the Minimum.Z face and 4 to 7 on the Maximum.Z face, in the same winding, so corner
            // i and corner i+4 differ only in Z.
            return new Vector4[8]
            {
                new Vector4(Minimum, 1.0f),
                new Vector4(Minimum.X,Maximum.Y,Minimum.Z,1.0f),
                new Vector4(Maximum.X,Maximum.Y,Minimum.Z,1.0f),
                new Vector4(Maximum.X,Minimum.Y,Minimum.Z,1.0f),
                new Vector4(Minimum.X,Minimum.Y,Maximum.Z,1.0f),
                new Vector4(Minimum.X,Maximum.Y,Maximum.Z,1.0f),
                new Vector4(Maximum,1.0f),
                new Vector4(Maximum.X,Minimum.Y,Maximum.Z,1.0f)
            };
        }

        /// <summary>
        /// transform the box and get a new encompassing box
        /// </summary>
        public BoundingBox GetInclusiveBox(Matrix4x4 transform)
        {
            // Every one of the eight corners is transformed and folded in, because under rotation
            // any corner can become the new extreme. The result encloses the rotated box and is
            // usually larger than it.
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            // Negating float.MaxValue gives -float.MaxValue, which is the same value as
            // float.MinValue, so this matches the seeds in the constructors.
            Vector3 max = -min;

            var v = Vector3.Transform(Minimum, transform);
            var v2 = Vector3.Min(min, v);
            max = Vector3.Max(max, v);

            v = Vector3.Transform(new Vector3(Maximum.X, Minimum.Y, Minimum.Z), transform);
            var v3 = Vector3.Min(v2, v);
            max = Vector3.Max(max, v);

            v = Vector3.Transform(new Vector3(Minimum.X, Maximum.Y, Minimum.Z), transform);
            var v4 = Vector3.Min(v3, v);
            max = Vector3.Max(max, v);

            v = Vector3.Transform(new Vector3(Minimum.X, Minimum.Y, Maximum.Z), transform);
            var v5 = Vector3.Min(v4, v);
            max = Vector3.Max(max, v);

            v = Vector3.Transform(new Vector3(Maximum.X, Maximum.Y, Minimum.Z), transform);
            var v6 = Vector3.Min(v5, v);
            max = Vector3.Max(max, v);

            v = Vector3.Transform(new Vector3(Minimum.X, Maximum.Y, Maximum.Z), transform);
            var v7 = Vector3.Min(v6, v);
            max = Vector3.Max(max, v);

            v = Vector3.Transform(new Vector3(Maximum.X, Minimum.Y, Maximum.Z), transform);
            var v8 = Vector3.Min(v7, v);
            max = Vector3.Max(max, v);

            v = Vector3.Transform(Maximum, transform);
            var v9 = Vector3.Min(v8, v);
            max = Vector3.Max(max, v);

            // v2 to v9 each carry the running minimum forward, so v9 is the minimum over all eight
            // transformed corners.
            return new BoundingBox(v9, max);
        }

        /// <summary>
        /// combine two aabb boxes
        /// </summary>
        public static BoundingBox CombineBoundingBoxes(BoundingBox box1, BoundingBox box2)
        {
            // Per-axis min of the minimums and max of the maximums; e.g. (0,0,0)-(1,1,1) and
            // (2,-1,0)-(3,0,1) give (0,-1,0)-(3,1,1).
            return new BoundingBox(Vector3.Min(box1.Minimum, box2.Minimum), Vector3.Max(box1.Maximum, box2.Maximum));
        }

        /// <summary>
        /// Returns the smallest box enclosing every box in the list.
        /// </summary>
        public static BoundingBox GetUnionBoundingBox(List<BoundingBox> boundingBoxes)
        {
            // An empty list returns Zero, a degenerate box at the origin, rather than the inverted
            // seeds; callers cannot tell it apart from a real box at the origin. A null list
            // throws on the Count access.
            if (boundingBoxes.Count == 0)
            {
                return Zero;
            }
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;

            for (int i = 0; i < boundingBoxes.Count; i++)
            {
                min = Vector3.Min(min, boundingBoxes[i].Minimum);
                max = Vector3.Max(max, boundingBoxes[i].Maximum);
            }
            return new BoundingBox(min, max);
        }
        #endregion Methods

        #region Overrides

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"{Minimum} - {Maximum}";
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Minimum = ");
            builder.Append(Minimum.ToString());
            builder.Append(", Maximum = ");
            builder.Append(Maximum.ToString());
            return true;
        }

        public static bool operator !=(BoundingBox left, BoundingBox right)
        {
            return !(left == right);
        }

        public static bool operator ==(BoundingBox left, BoundingBox right)
        {
            return left.Equals(right);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is BoundingBox && this.Equals((BoundingBox)obj);
        }

        /// <inheritdoc/>
        public bool Equals(BoundingBox other)
        {
            // Exact component comparison with no tolerance, so boxes from different calculations
            // that differ by rounding are unequal.
            return EqualityComparer<Vector3>.Default.Equals(Minimum, other.Minimum) && EqualityComparer<Vector3>.Default.Equals(Maximum, other.Maximum);
        }
        #endregion

        /// <summary>
        /// A unit box from the origin to (1,1,1), distinct from Zero.
        /// </summary>
        public static readonly BoundingBox Default = new(Vector3.Zero, Vector3.One);
        public static readonly BoundingBox Zero = new(Vector3.Zero, Vector3.Zero);
    }
}
