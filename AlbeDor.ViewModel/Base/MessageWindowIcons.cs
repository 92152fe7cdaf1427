namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// The icon of a message box; the values are those of the WPF MessageBoxImage, so Error,
    /// Warning and Information are the same icons as Hand, Exclamation and Asterisk.
    /// </summary>
    public enum MessageWindowIcons
    {
        None = 0,
        Hand = 16,
        Question = 32,
        Exclamation = 48,
        Asterisk = 64,
        Error = Hand,
        Warning = Exclamation,
        Information = Asterisk
    }
}
