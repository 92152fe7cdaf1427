/*
 * Exception for layout manager errors that passes the caller's message through unchanged.
 */
namespace AlbeDor.Model.Exceptions
{
    public class LayoutManagerException: Exception
    {
        public LayoutManagerException(string message) : base(message) { }
    }
}
