/*
 * Starts the WPF desktop application. Main runs the Velopack startup hook and then the app.
 * OnStartup attaches global exception handlers, composes the container, registers settings,
 * applies the stored locale, parses arguments, configures daily NLog file logging, shows a splash
 * screen and loads the main window through the bootstrapper. The loaded main window is kept in a
 * field so later error dialogs can be given it as owner. Dispatcher and app-domain exceptions are
 * logged and shown in a modal dialog, while unobserved task exceptions are only logged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Hardware.Equipment.Settings;
using AlbeDor.Model;
using AlbeDor.Model.LT;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Desktop.WPF.Themes;
using AlbeDor.UI.Desktop.WPF.Views.Windows;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows;
using DevExpress.Xpf.Core;
using NLog;
using NLog.Config;
using NLog.Targets;
using System.Windows;
using System.Globalization;
using System.Threading;
using AlbeDor.UI.Desktop.WPF.Views.Splash;
using Velopack;

namespace AlbeDor.Main
{
    public class App : Application
    {
        /// <summary>
        /// Stays null until the bootstrapper finishes loading and is then passed as owner to every
        /// error dialog.
        /// </summary>
        private	IWindow _mainWindow;
        protected override void OnStartup(StartupEventArgs e)
        {
            // Handlers are attached first so failures during composition, settings or project
            // load are logged and shown.
            Current.DispatcherUnhandledException += AppDispatcherUnhandledException;
            // Both dispatcher events share one handler; its Handled check makes a second
            // notification for an already handled exception return without showing another dialog.
            Dispatcher.UnhandledException += AppDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            var composingRoot = new ComposingRoot();
            composingRoot.Compose();

            var settingsService = composingRoot.Resolve<ISettingsService>();
            var applicationSettings = new ApplicationSettings();
            // Each settings object is registered with its defaults and a name; the
            // applicationSettings instance stays in use later for the log level and the title
            // update.
            settingsService.Register(SettingsType.Application, applicationSettings, "Application");
            settingsService.Register(SettingsType.Hardware, new HardwareSettings { MonitorUsbPorts = true }, "HardwareSettings");
            settingsService.Register(SettingsType.Modbus, new ModbusSettings(), "ModbusSettings");
            settingsService.Register(SettingsType.REST, new RESTSettings(), "RESTSettings");

            var appSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);
            // Set on the UI thread before the splash or any window is created, so formatting and
            // localized resources they load follow the chosen culture.
            SetLocale(appSettings.SelectedLocale);

            var commandParameters = CommandParameters.Create(e.Args);

            // A positive start timeout blocks the UI thread for that many seconds before logging
            // or the splash exist.
            if (commandParameters.AppStartTimeout > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(commandParameters.AppStartTimeout));
            }
            Global.Helper.IsDevelopingMode = commandParameters.IsDevMode;

            var nlogConfig = new LoggingConfiguration();
            // One log file per day, named from the startup date, e.g. 2024.05.17.log.
            var date = DateTime.Now.ToString("yyyy.MM.dd");
            var fileTarget = new FileTarget("logfile")
            {
                FileName = Path.Combine(LCFileManager.LogFolder, $"{date}.log"),
                Layout = "${longdate}|${level:uppercase=true}|${logger}|Line:${callsite-linenumber}|${message}"
            };
            // The stored level is taken as an NLog ordinal (0 Trace up to 5 Fatal).
            var logLevel = LogLevel.FromOrdinal(Convert.ToInt32(applicationSettings.SelectedLogLevel.Value));
            // The "*" pattern covers every logger, so with a stored ordinal of 2 (Info) everything
            // from Info through Fatal is written and Trace and Debug are dropped.
            nlogConfig.LoggingRules.Add(new LoggingRule("*", logLevel, LogLevel.Fatal, fileTarget));
            LogManager.Configuration = nlogConfig;
            // Applies the new configuration to loggers that were already created before it was
            // assigned.
            LogManager.ReconfigExistingLoggers();
            LogManager.GetCurrentClassLogger().Info(LCApplication.Instance.GetInfoAsString());

            AppThemeHelper.ApplyTheme();
            var splashViewModel = new SplashScreenWindowViewModel
            {
                LicensedDmxCount = 0,
                BackgroundImage =
                    new Uri("pack://application:,,,/AlbeDor.UI.Desktop.WPF;component/Views/Splash/splash_2_4.png", UriKind.Absolute)
            };
            SplashScreenManager.Create(() => new StartupSplashScreenWindow(), splashViewModel)
                .ShowOnStartup(false);

            applicationSettings.UpdateSettingsTitle();

            // Assigned after the splash is up, so the bound view model updates the shown count.
            splashViewModel.LicensedDmxCount = (int)composingRoot.Resolve<IAddressingManager>().LicensedDmxCount;

            try
            {
                var bootstrapper = new Bootstrapper(composingRoot, commandParameters.LoadFilePath);
                bootstrapper.Load();
                _mainWindow = bootstrapper.MainWindow;
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
                // A failed load is logged and the process ends with exit code 0; no error dialog
                // is shown for it.
                Environment.Exit(0);
            }
            finally
            {
                SplashScreenManager.CloseAll();
            }
        }
        private void CurrentDomainOnUnhandledException(object? sender, UnhandledExceptionEventArgs e)
        {
            // Exception objects that are not Exception instances are ignored.
            if(e.ExceptionObject is not Exception exception)
                return;
            ShowError(exception);
        }
        private void TaskSchedulerOnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            if(e.Observed)
                return;
            LogManager.GetCurrentClassLogger().Error(e.Exception);
            // Marking it observed makes the runtime treat the task exception as handled.
            e.SetObserved();
        }
        private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Handled)
                return;
            ShowError(e.Exception);
            e.Handled = true;
        }
        private void ShowError(Exception exception)
        {
            LogManager.GetCurrentClassLogger().Error(exception, exception.ToString());
            // Invoke marshals to the UI thread because the app-domain event can be raised on any
            // thread. It also blocks the calling thread until the modal dialog closes.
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
                    // Catching here keeps a failure to show the dialog from raising a new
                    // unhandled exception inside an exception handler.
                    LogManager.GetCurrentClassLogger().Error("upss! error while showing error window! " + exc.Message);
                }
            });
        }
        private static void SetLocale(string? locale)
        {
            // A null or empty name leaves the operating system culture in place; an unknown name
            // makes the CultureInfo constructor throw CultureNotFoundException.
            if(string.IsNullOrEmpty(locale))
                return;
            var cultureInfo = new CultureInfo(locale);
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Runs before the application object exists, so Velopack install and update hooks are
            // processed ahead of any UI.
            VelopackApp.Build().Run();
            var app = new App();
            app.Run();
        }
    }
}
