/*
 * Shows modal message boxes through DXMessageBox for callers of IMessageWindow. Each Show overload
 * maps the application's button and icon enums to WPF MessageBox values, shows the box, and maps
 * the returned MessageBoxResult back to a MessageWindowResult.
 */
using AlbeDor.ViewModel.Base;
using DevExpress.Xpf.Core;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows;

public class MessageWindow : IMessageWindow
{
    /// <summary>
    /// The overloads without button or icon arguments leave those choices to DXMessageBox's own
    /// defaults.
    /// </summary>
    public MessageWindowResult Show(string messageWindowText)
    {
        MessageBoxResult result = DXMessageBox.Show(messageWindowText);
        return ResultMapping(result);
    }

    public MessageWindowResult Show(string messageWindowText, string caption)
    {
        MessageBoxResult result = DXMessageBox.Show(messageWindowText, caption);
        return ResultMapping(result);
    }

    public MessageWindowResult Show(string messageWindowText, string caption,
        MessageWindowButtons button)
    {
        MessageBoxResult result =
            DXMessageBox.Show(messageWindowText, caption, ButtonMapping(button));
        return ResultMapping(result);
    }

    public MessageWindowResult Show(string messageWindowText, string caption,
        MessageWindowButtons button, MessageWindowIcons icon)
    {
        MessageBoxResult result = DXMessageBox.Show(messageWindowText, caption,
            ButtonMapping(button), IconMapping(icon));
        return ResultMapping(result);
    }

    /// <summary>
    /// Any result other than OK, Yes, No or Cancel comes back as None, so callers need to handle
    /// only these five values.
    /// </summary>
    private MessageWindowResult ResultMapping(MessageBoxResult result)
    {
        switch (result)
        {
            case MessageBoxResult.OK:
                return MessageWindowResult.OK;
            case MessageBoxResult.Yes:
                return MessageWindowResult.Yes;
            case MessageBoxResult.No:
                return MessageWindowResult.No;
            case MessageBoxResult.Cancel:
                return MessageWindowResult.Cancel;
            case MessageBoxResult.None:
                return MessageWindowResult.None;
            default:
                return MessageWindowResult.None;
        }
    }

    /// <summary>
    /// An unlisted button set falls back to a single OK button, so the box can always be closed.
    /// </summary>
    private MessageBoxButton ButtonMapping(MessageWindowButtons button)
    {
        switch (button)
        {
            case MessageWindowButtons.OK:
                return MessageBoxButton.OK;
            case MessageWindowButtons.OKCancel:
                return MessageBoxButton.OKCancel;
            case MessageWindowButtons.YesNo:
                return MessageBoxButton.YesNo;
            case MessageWindowButtons.YesNoCancel:
                return MessageBoxButton.YesNoCancel;
            default:
                return MessageBoxButton.OK;
        }
    }

    /// <summary>
    /// An unlisted icon value falls back to None, so the box shows no image.
    /// </summary>
    private MessageBoxImage IconMapping(MessageWindowIcons icon)
    {
        switch (icon)
        {
            case MessageWindowIcons.None:
                return MessageBoxImage.None;
            case MessageWindowIcons.Asterisk:
                return MessageBoxImage.Asterisk;
            case MessageWindowIcons.Exclamation:
                return MessageBoxImage.Exclamation;
            case MessageWindowIcons.Question:
                return MessageBoxImage.Question;
            case MessageWindowIcons.Hand:
                return MessageBoxImage.Hand;
            default:
                return MessageBoxImage.None;
        }
    }
}
