/*
 * Repository item load failure derived from ApplicationException. The second constructor also
 * keeps the underlying cause as InnerException.
 */
namespace AlbeDor.Model.Exceptions
{
    public class LoadRepositoryItemException : ApplicationException
    {
        public LoadRepositoryItemException(string message) : base(message) { }

        public LoadRepositoryItemException(string message, Exception innerException) : base(message, innerException) { }
    }
}
