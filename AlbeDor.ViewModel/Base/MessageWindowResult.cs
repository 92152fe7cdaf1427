namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// The button a message box was closed with; the values are those of the WPF MessageBoxResult.
    /// </summary>
    public enum MessageWindowResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }
}
