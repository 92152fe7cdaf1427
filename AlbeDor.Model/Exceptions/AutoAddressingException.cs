/*
 * Exception for auto-addressing failures that carries the caller's message.
 */
namespace AlbeDor.Model.Exceptions
{
    public class AutoAddressingException: Exception
    {
        public AutoAddressingException(string exception): base(exception)
        {
        }
    }
}
