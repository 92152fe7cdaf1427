namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    /// <summary>
    /// Marks the window that shows an unhandled exception and offers to send it as a report.
    /// </summary>
    public interface IExceptionInfoWindow
    {
    }
}
