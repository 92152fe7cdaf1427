/*
 * Exception whose message reports that the named tool is started.
 */
namespace AlbeDor.Model.Exceptions
{
    public class ToolStartedException: Exception
    {
        public ToolStartedException(string name): base($"{name} is started")
        {
        }
    }
}
