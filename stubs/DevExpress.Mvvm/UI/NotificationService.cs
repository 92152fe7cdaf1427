// Stand-in for DevExpress.Mvvm (not served by any registry): NotificationService of
// DevExpress.Mvvm.UI, written from this project's callers (MainWindow.xaml declares two,
// InteractionService.ShowNotification shows its notices through one).
using System.Windows;
using System.Windows.Threading;

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// Shows notifications as small top-most windows stacked at the bottom right of the work area.
    /// A notification shows its view model through the DataTemplate found for the view model's type
    /// in the application resources.
    /// </summary>
    public class NotificationService : ServiceBase, INotificationService
    {
        public INotification CreateCustomNotification(object viewModel)
        {
            return new CustomNotification(viewModel);
        }

        private sealed class CustomNotification : INotification
        {
            // How long a notification stays when nobody clicks it.
            private static readonly TimeSpan Duration = TimeSpan.FromSeconds(6);
            private static readonly List<Window> OpenWindows = new();

            private readonly object _viewModel;

            public CustomNotification(object viewModel)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Ends with Activated when the notification is clicked, with UserCanceled when its
            /// time runs out.
            /// </summary>
            public Task<NotificationResult> ShowAsync()
            {
                var result = new TaskCompletionSource<NotificationResult>();
                var window = new Window
                {
                    Content = _viewModel,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    Topmost = true
                };
                var timer = new DispatcherTimer { Interval = Duration };

                void Close(NotificationResult notificationResult)
                {
                    timer.Stop();
                    if (!result.TrySetResult(notificationResult))
                        return;
                    OpenWindows.Remove(window);
                    window.Close();
                }

                timer.Tick += (_, _) => Close(NotificationResult.UserCanceled);
                window.MouseLeftButtonUp += (_, _) => Close(NotificationResult.Activated);
                window.Loaded += (_, _) =>
                {
                    var workArea = SystemParameters.WorkArea;
                    var below = OpenWindows.Where(w => w != window).Sum(w => w.ActualHeight);
                    window.Left = workArea.Right - window.ActualWidth;
                    window.Top = workArea.Bottom - below - window.ActualHeight;
                };
                OpenWindows.Add(window);
                window.Show();
                timer.Start();
                return result.Task;
            }
        }
    }
}
