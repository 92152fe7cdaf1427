/*
 * Starts the visualizer WPF application and prepares its services, settings, locale, logging and
 * splash screen before loading the project. OnStartup first subscribes to the unhandled-exception
 * events, then builds the composition root and registers the four settings objects in the settings
 * service. It reads the locale from those settings and parses the command-line parameters into
 * Global, which later code reads. Logging uses the log level from the application settings. The
 * Bootstrapper then loads the project with the splash screen shown, and the splash screen is
 * closed whether loading succeeds or fails.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Hardware.Equipment.Settings;
using AlbeDor.Model;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Desktop.WPF.Themes;
using AlbeDor.UI.Desktop.WPF.Views.Splash;
using AlbeDor.ViewModel.DialogWindows;
using NLog;
using NLog.Config;
using NLog.Targets;
using Velopack;
using Helper = AlbeDor.Global.Helper;

namespace AlbeDor.Visualizer;

public class ViApp : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        // The handlers are subscribed before any other startup work, so exceptions thrown while
        // composing or bootstrapping still reach LogError.
        Current.DispatcherUnhandledException += AppDispatcherUnhandledException;
        Dispatcher.UnhandledException += AppDispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

        ComposingRoot root = new();
        // Compose must run before Resolve, since the settings service comes from the composed
        // root.
        root.Compose();
        var settingsService = root.Resolve<ISettingsService>();
        var appSettings = new ApplicationSettings();
        settingsService.Register(SettingsType.Application, appSettings, "Application");
        settingsService.Register(SettingsType.Hardware, new HardwareSettings() { MonitorUsbPorts = true },
            "HardwareSettings");
        settingsService.Register(SettingsType.Modbus, new ModbusSettings(), "ModbusSettings");
        settingsService.Register(SettingsType.REST, new RESTSettings(), "RESTSettings");
        // The cast expects the object registered under SettingsType.Application to be an
        // ApplicationSettings.
        var appLocale = ((ApplicationSettings)settingsService.GetSettings(SettingsType.Application)).SelectedLocale;
        // The culture is set on the UI thread before any window is created, so the splash and main
        // views are built with it.
        SetLocale((string)appLocale);

        Global.CommandParameters = CommandParameters.Create(e.Args);

        // The timeout is in seconds, and a value of zero or less skips the wait. The sleep blocks
        // the UI thread, so nothing is shown until it ends.
        if (Global.CommandParameters.AppStartTimeout > 0)
        {
            Thread.Sleep(TimeSpan.FromSeconds(Global.CommandParameters.AppStartTimeout));
        }

        Helper.IsDevelopingMode = Global.CommandParameters.IsDevMode;

        LoggingConfiguration config = new();
        // The file name comes from the local date, so all runs on the same day write to one log
        // file.
        var date = DateTime.Now.ToString("yyyy.MM.dd");
        var target = new FileTarget("logfile")
        {
            FileName = Path.Combine(LCFileManager.LogFolder, date + ".log"),
            Layout = "${longdate}|${level:uppercase=true}|${logger}|Line:${callsite-linenumber}|${message}"
        };
        // The stored level value is read as an NLog ordinal. The rule then logs every logger from
        // that level up to Fatal.
        var logLevel = LogLevel.FromOrdinal(Convert.ToInt32(appSettings.SelectedLogLevel.Value));
        var rule = new LoggingRule("*", logLevel, LogLevel.Fatal, target);
        config.LoggingRules.Add(rule);
        LogManager.Configuration = config;
        // Loggers created before this point only pick up the new configuration after this call.
        LogManager.ReconfigExistingLoggers();
        LogManager.GetCurrentClassLogger().Info(LCApplication.Instance.GetInfoAsString());
        AppThemeHelper.ApplyTheme();
        var splashVM = new SplashScreenWindowViewModel()
        {
            LicensedDmxCount = 0,
            BackgroundImage =
                new Uri(
                    @"pack://application:,,,/AlbeDor.UI.Desktop.WPF;component/Views/Splash/splash_2_4.png",
                    UriKind.Absolute)
        };
        // The splash screen stays open while the project loads and is closed by the CloseAll call
        // in the finally block.
        SplashScreenManager.Create(() => new StartupSplashScreenWindow(), splashVM)
            .ShowOnStartup(false);

        appSettings.UpdateSettingsTitle();

        try
        {
            var bootstrapper = new Bootstrapper(root, Global.CommandParameters.LoadFilePath);
            bootstrapper.Load();
            
        }
        catch (Exception exception)
        {
            LogManager.GetCurrentClassLogger().Error(exception);
            // After the error is logged, the process ends with exit code 0.
            Environment.Exit(0);
        }
        finally
        {
            SplashScreenManager.CloseAll(false);

        }

    }

    private void SetLocale(string locale)
    {
        // A null or empty locale keeps the thread's current culture.
        if (string.IsNullOrEmpty(locale)) return;
        var selectedCulture = new CultureInfo(locale);
        Thread.CurrentThread.CurrentCulture = selectedCulture;
        Thread.CurrentThread.CurrentUICulture = selectedCulture;
    }

    private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed as object, so values that are not Exception instances are not
        // logged.
        if (e.ExceptionObject is not Exception exception) return;
        LogError(exception);
    }

    private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        if (e.Observed) return;
        LogError(e.Exception);
        // Marking the exception observed stops it from being escalated under the unobserved task
        // exception policy.
        e.SetObserved();
    }

    private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        if (e.Handled) return;
        LogError(e.Exception);
        // Setting Handled stops WPF from ending the application because of this exception.
        e.Handled = true;
    }

    void LogError(Exception exception)
    {
        // The message is the exception's full ToString text, including inner exceptions and the
        // stack trace.
        LogManager.GetCurrentClassLogger().Error(exception, exception.ToString());
    }

    [STAThread]
    public static void Main()
    {
        // Velopack handles its install and update hooks before the WPF application object is
        // created.
        VelopackApp.Build().Run();
        new ViApp().Run();
    }
}
