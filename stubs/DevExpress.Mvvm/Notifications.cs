// Stand-in for DevExpress.Mvvm (not served by any registry): the notification service interfaces,
// written from this project's callers (InteractionService.ShowNotification, IWindow).
namespace DevExpress.Mvvm
{
    public enum NotificationResult
    {
        Activated,
        UserCanceled
    }

    public interface INotification
    {
        /// <summary>
        /// Shows the notification; the task ends with Activated when the user clicks it.
        /// </summary>
        Task<NotificationResult> ShowAsync();
    }

    public interface INotificationService
    {
        /// <summary>
        /// A notification that shows the view model through its DataTemplate.
        /// </summary>
        INotification CreateCustomNotification(object viewModel);
    }
}
