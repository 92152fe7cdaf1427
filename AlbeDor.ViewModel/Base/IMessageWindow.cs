namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// The message box the view models ask through; the UI implements it.
    /// </summary>
    public interface IMessageWindow
    {
        MessageWindowResult Show(string messageWindowText);

        MessageWindowResult Show(string messageWindowText, string caption);

        MessageWindowResult Show(string messageWindowText, string caption, MessageWindowButtons button);

        MessageWindowResult Show(string messageWindowText, string caption, MessageWindowButtons button, MessageWindowIcons icon);
    }
}
