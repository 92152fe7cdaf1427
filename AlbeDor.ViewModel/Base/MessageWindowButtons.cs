namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// The buttons a message box offers; the values are those of the WPF MessageBoxButton.
    /// </summary>
    public enum MessageWindowButtons
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }
}
