using System;

namespace AlbeDor.Mathematics.Exceptions
{
    /// <summary>
    /// Represents an exception thrown by the incorrect use of the enum.
    /// </summary>
    public class TriangleIndicesException : ArgumentOutOfRangeException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TriangleIndicesException"/> class.
        /// </summary>
        /// <param name="index">The index to mention.</param>
        public TriangleIndicesException(string index)
            : base(index, "Indices for Triangle run from 0 to 2, inclusive.")
        {
        }
    }
}
