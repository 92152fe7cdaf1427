using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using AlbeDor.UI.Desktop.WPF.Views.Windows;
using AlbeDor.ViewModel.Base;
using NLog;
using System.Windows;
using System.Globalization;
using System.Threading;
using DevExpress.Xpf.Core.Internal;
using AlbeDor.UI.Desktop.WPF.Views.Splash;
using Velopack;

namespace AlbeDor.Main
{
    /// <summary>
    /// Process-wide entry point: the handlers below log unhandled errors from the UI dispatcher,
    /// the process and unobserved tasks, and the UI and process ones also show them in a dialog.
    /// </summary>
    public class App : Application
    {
        private	IWindow _mainWindow;
        private void CurrentOnDispatcherUnhandledException(object? sender, UnhandledExceptionEventArgs e)
        {
            if(e.ExceptionObject is not Exception exception)
                return;
            ShowError(exception);
        }
        private void TaskSchedulerOnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            if(e.Observed)
                return;
            LogManager.GetCurrentClassLogger().Error(e.Exception);
            // Marking the exception observed keeps the runtime from treating it as unhandled after
            // it has been logged.
            e.SetObserved();
        }
        private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Handled)
                return;
            ShowError(e.Exception);
            // Setting Handled keeps the dispatcher from passing the exception on, which would end
            // the application.
            e.Handled = true;
        }
        private void ShowError(Exception exception)
        {
            LogManager.GetCurrentClassLogger().Error(exception, exception.ToString());
            // Invoke runs the dialog on the UI thread, since errors may arrive from non-UI
            // threads; it blocks the caller until the dialog closes.
            Current!.Dispatcher?.Invoke(() =>
            {
                var exceptionInfoWindow = new ExceptionInfoWindow();
                exceptionInfoWindow.SetOwner(_mainWindow);
                exceptionInfoWindow.ExceptionObject = exception;
                try
                {
                    exceptionInfoWindow.ShowDialog();
                }
                catch(Exception exc)
                {
                    LogManager.GetCurrentClassLogger().Error("upss! error while showing error window! " + exc.Message);
                }
            });
        }
        private static void SetLocale(string? locale)
        {
            if(string.IsNullOrEmpty(locale))
                return;
            var cultureInfo = new CultureInfo(locale);
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        [STAThread]
        public static void Main()
        {
            // Must run first so pending updates are applied before any window or app state is
            // created.
            VelopackApp.Build().Run();
            var app = new App();
            app.Run();
        }
    }
}
