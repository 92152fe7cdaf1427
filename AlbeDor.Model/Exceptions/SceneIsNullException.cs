/*
 * Exception with a fixed message saying loading failed because the scene is null.
 */
namespace AlbeDor.Model.Exceptions
{
    public class SceneIsNullException: Exception
    {
        public SceneIsNullException() : base("Unable to load. The scene is null.")
        {
        }
    }
}
