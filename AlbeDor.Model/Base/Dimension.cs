/*
 * Immutable triple of integers X, Y, Z, used as a size or a grid position. It converts to and from
 * "(x, y, z)" text, Vector3 and a three-item List<int>. Ordering is lexicographic on X, then Y,
 * then Z. Equality and hashing use all three components.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.Model.Base
{
    public readonly struct Dimension : IComparable<Dimension>, IEquatable<Dimension>
    {
        #region Конструкторы

        public Dimension(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        /// <summary>
        /// Parses the ToString form, so "(2, 3, 4)" gives X=2, Y=3, Z=4. The bracketed display
        /// strings are not accepted, and fewer than three comma parts throw.
        /// </summary>
        public Dimension(string xyz)
        {
            string[] dimension = xyz.Split(',');
            X = int.Parse(dimension[0].Trim('('));
            Y = int.Parse(dimension[1].Trim(' '));
            Z = int.Parse(dimension[2].Trim(new char[] { ' ', ')' }));
        }
        #endregion konstruktors

        #region Свойства

        public int X { get; }
        public int Y { get; }
        public int Z { get; }
        /// <summary>
        /// Product of the three components, e.g. (2, 3, 4) gives 24.
        /// </summary>
        public int Count { get { return this.X * this.Y * this.Z; } }
        public string GetDisplayString
        {
            get { return $"[{this.X},{this.Y},{this.Z}]"; }
        }
        public string GetPositionDisplayString
        {
            // Adds one to each component to give a 1-based position, so index (0, 0, 0) shows as
            // [1,1,1].
            get { return $"[{this.X+1},{this.Y+1},{this.Z+1}]"; }
        }
        #endregion свойства

        #region Методы

        /// <summary>
        /// X decides first, then Y, then Z. For example, (1, 5, 0) sorts before (2, 0, 0) because 1
        /// &lt; 2.
        /// </summary>
        public int CompareTo(Dimension dimension) // Подобие оператора cmp из питона
        {
            if      (this.X > dimension.X) return 1;
            else if (this.X < dimension.X) return -1;

            if      (this.Y > dimension.Y) return 1;
            else if (this.Y < dimension.Y) return -1;

            if      (this.Z > dimension.Z) return 1;
            else if (this.Z < dimension.Z) return -1;
            return 0;
        }
        /// <summary>
        /// Compares X only; Y and Z are ignored, so (1, 9, 9) and (1, 0, 0) compare as equal.
        /// </summary>
        public int CompareXTo(Dimension dimension) // Подобие оператора cmp из питона
        {
            if (this.X > dimension.X) return 1;
            else if (this.X < dimension.X) return -1;
            return 0;
        }

        public override string ToString()
        {
            return $"({this.X}, {this.Y}, {this.Z})";
        }
        public static Dimension operator +(Dimension c1, Dimension c2)
        {
            return new Dimension(c1.X + c2.X, c1.Y + c2.Y, c1.Z + c2.Z);
        }

        public static Dimension operator -(Dimension c1, Dimension c2)
        {
            return new Dimension(c1.X - c2.X, c1.Y - c2.Y, c1.Z - c2.Z);
        }
        public static implicit operator Vector3(Dimension vec)
        {
            return new Vector3(vec.X, vec.Y, vec.Z);
        }
        public static implicit operator Dimension(Vector3 vec)
        {
            // The cast truncates toward zero, so (1.9, -1.9, 0.4) becomes (1, -1, 0).
            return new Dimension((int)vec.X, (int)vec.Y, (int)vec.Z);
        }
        public static implicit operator List<int>(Dimension dim)
        {
            return new List<int> { dim.X, dim.Y, dim.Z };
        }
        public static implicit operator Dimension(List<int> lst)
        {
            // Any list whose count is not exactly three yields (0, 0, 0).
            if (lst.Count == 3) return new Dimension(lst[0], lst[1], lst[2]);
            return new Dimension();
        }

        public bool Equals(Dimension other)
        {
            return this.X == other.X && this.Y == other.Y && this.Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is Dimension other && Equals(other);
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }
        public static bool operator ==(Dimension left, Dimension right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Dimension left, Dimension right)
        {
            return !(left == right);
        }
        #endregion методы
    }
}
