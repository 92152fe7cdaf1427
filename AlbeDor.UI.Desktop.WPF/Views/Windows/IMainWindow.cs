namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    /// <summary>
    /// Marks the application's main window.
    /// </summary>
    public interface IMainWindow
    {
    }
}
