using System;

namespace AlbeDor.Mathematics.Exceptions
{
    /// <summary>
    /// Represents an exception thrown by the attempt to use improper set of planes.
    /// </summary>
    public class BadPlanesException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BadPlanesException"/> class.
        /// </summary>
        public BadPlanesException() : base("Bad planes provided!")
        {
        }
    }
}
