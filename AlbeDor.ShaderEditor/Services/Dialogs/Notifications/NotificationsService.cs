/*
 * Creates a notification manager on the given TopLevel that shows at most three notifications, in
 * the top right corner.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Layout;

namespace AlbeDor.ShaderEditor.Services.Dialogs.Notifications;

public class NotificationsService
{
	private WindowNotificationManager? _notificationManager;

	public NotificationsService(TopLevel topLevel)
	{
		this._notificationManager = new WindowNotificationManager(topLevel)
		{
			MaxItems = 3,
			Position = NotificationPosition.TopRight,
			Margin = new Thickness(10, 20),
		};
	}

	public void ShowNotification(string message, NotificationType type)
	{
		// The enum name of the type, such as Error, becomes the notification title.
		this._notificationManager?.Show(new Notification(type.ToString(), message), type);
	}
}
