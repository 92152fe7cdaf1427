/*
 * Load failure exception derived from ApplicationException that carries only a message.
 */
namespace AlbeDor.Model.Exceptions
{
    public class LoadException : ApplicationException
    {
        public LoadException(string message) : base(message) { }
    }
}
