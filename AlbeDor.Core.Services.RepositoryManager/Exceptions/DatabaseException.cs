/*
 * Defines an application exception that carries a message together with the exception that caused
 * it.
 */
namespace AlbeDor.Core.Services.RepositoryManager.Exceptions
{
    public class DatabaseException : ApplicationException
    {
        public DatabaseException(string message, Exception innerException) :
            base(message, innerException)
        { }
    }
}
