/*
 * Severity of a notification: information, success, warning or error.
 */
namespace AlbeDor.ViewModel.Enums;

public enum NotificationType
{
    Information,
    Success,
    Warning,
    Error
}
