using System;

namespace AlbeDor.Mathematics.Exceptions
{
    /// <summary>
    /// Represents an exception thrown by the attempt to use wrong coordinate plane.
    /// </summary>
    public class WrongCoordinateException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WrongCoordinateException"/> class.
        /// </summary>
        public WrongCoordinateException() : base("Wrong coordinate plane provided!")
        {
        }
    }
}
