/*
 * Carries a notification's title, message and type, and Type may be null.
 */
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Notifications;

public class NotificationContent
{
  public string Title { get; set; }
  public string Message { get; set; }
  public NotificationType? Type { get; set; }
}
