namespace AlbeDor.Model.Exceptions
{
    /// <summary>
    /// The project does not contain cameras
    /// </summary>
    public class CameraNotFoundException : Exception
    {
        /// <summary>
        /// Fixed message, with no project or camera context carried.
        /// </summary>
        public CameraNotFoundException() : base("Project does not contain any cameras.")
        {
        }
    }
}
