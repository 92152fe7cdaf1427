/*
 * Two exceptions for missing executables, one for Hydra and one for RenderTool. Each puts the
 * given path into its message, and both derive directly from Exception.
 */
namespace AlbeDor.Model.Exceptions
{
    public class HydraExecutableISNotfound : Exception
    {
        public HydraExecutableISNotfound(string executablePath)
            : base(string.Format("Hydra executable is not found: {0}", executablePath))
        {
        }
    }

    public class RenderToolExecutableIsNotFound : Exception
    {
        public RenderToolExecutableIsNotFound(string executablePath)
            : base(string.Format("RenderTool executable is not found: {0}", executablePath))
        {
        }
    }
}
