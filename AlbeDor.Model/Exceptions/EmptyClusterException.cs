/*
 * Exception with a fixed message saying that a cluster is empty.
 */
namespace AlbeDor.Model.Exceptions
{
    public class EmptyClusterException: Exception
    {
        public EmptyClusterException() : base("Cluster is empty")
        {
        }
    }
}
