/*
 * Starts the desktop control application on the UI thread: it hooks exception logging, builds the
 * dependency container, registers four settings sections, applies the saved locale, stores parsed
 * command-line arguments in Global, configures file logging, shows a splash and runs the
 * bootstrapper that loads the project. The order matters: settings must be registered before they
 * are read, and the optional start delay postpones every later step. All exception handlers route
 * into LogError.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.ViewModel.DialogWindows;
using AlbeDor.Global;
using AlbeDor.Hardware.Equipment.Settings;
using AlbeDor.Model;
using AlbeDor.Model.LT;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Desktop.WPF.Themes;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace AlbeDor.Control;

public class ControlApp : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        // Both dispatcher-level events are hooked, and the Handled check in
        // AppDispatcherUnhandledException skips an exception that is already marked handled.
        Current.DispatcherUnhandledException += AppDispatcherUnhandledException;
        Dispatcher.UnhandledException += AppDispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

        var composingRoot = new ComposingRoot();
        composingRoot.Compose();

        var settingsService = composingRoot.Resolve<ISettingsService>();
        var applicationSettings = new ApplicationSettings();
        settingsService.Register(SettingsType.Application, applicationSettings, "Application");
        settingsService.Register(SettingsType.Hardware, new HardwareSettings { MonitorUsbPorts = true }, "HardwareSettings");
        settingsService.Register(SettingsType.Modbus, new ModbusSettings(), "ModbusSettings");
        settingsService.Register(SettingsType.REST, new RESTSettings(), "RESTSettings");

        var appSettings = (ApplicationSettings)settingsService.GetSettings(SettingsType.Application);
        SetLocale(appSettings.SelectedLocale);

        Global.CommandParameters = CommandParameters.Create(e.Args);

        if (Global.CommandParameters.AppStartTimeout > 0)
        {
            // Blocks the UI thread before any window appears; a timeout of 5 pauses startup for
            // five seconds.
            Thread.Sleep(TimeSpan.FromSeconds(Global.CommandParameters.AppStartTimeout));
        }
        AlbeDor.Global.Helper.IsDevelopingMode = Global.CommandParameters.IsDevMode;

        var nlogConfig = new LoggingConfiguration();
        // The date is taken once, so a run that passes midnight keeps writing to its start day's
        // file.
        var date = DateTime.Now.ToString("yyyy.MM.dd");
        var fileTarget = new FileTarget("logfile")
        {
            FileName = Path.Combine(LCFileManager.LogFolder, $"{date}.log"),
            Layout = "${longdate}|${level:uppercase=true}|${logger}|Line:${callsite-linenumber}|${message}"
        };
        
        // The setting is read as an NLog level ordinal: 2 gives Info, so the rule keeps Info
        // through Fatal and drops Trace and Debug.
        var logLevel = LogLevel.FromOrdinal(Convert.ToInt32(applicationSettings.SelectedLogLevel.Value));
        var rule = new LoggingRule("*", logLevel, LogLevel.Fatal, fileTarget);
        nlogConfig.LoggingRules.Add(rule);
        LogManager.Configuration = nlogConfig;
        LogManager.ReconfigExistingLoggers();
        LogManager.GetCurrentClassLogger().Info(LCApplication.Instance.GetInfoAsString());

        AppThemeHelper.ApplyTheme();
        var viewModel = new SplashScreenWindowViewModel
        {
            LicensedDmxCount = 0,
            BackgroundImage =
                new Uri("pack://application:,,,/AlbeDor.UI.Desktop.WPF;component/Views/Splash/splash_2_4.png", UriKind.Absolute)
        };
        SplashScreenManager.Create(() => new UI.Desktop.WPF.Views.Splash.StartupSplashScreenWindow(), viewModel)
            .ShowOnStartup(false);

        applicationSettings.UpdateSettingsTitle();

        var addressingManager = composingRoot.Resolve<IAddressingManager>();
        // The splash shows 0 until the addressing manager supplies the licensed DMX count.
        viewModel.LicensedDmxCount = (int)addressingManager.LicensedDmxCount;
 
        try
        {
            var bootstrapper = new Bootstrapper(composingRoot, Global.CommandParameters.LoadFilePath);
            bootstrapper.Load();

        }
        catch (Exception ex)
        {
            // A failed load is logged, then the process exits with code 0.
            LogManager.GetCurrentClassLogger().Error(ex);
            Environment.Exit(0);
        }
        finally
        {
            SplashScreenManager.CloseAll();
        }
    }

    private void SetLocale(string? locale)
    {
        // Null or empty keeps the existing culture; otherwise only the current thread's culture
        // and UI culture change, and an unknown culture name makes the CultureInfo constructor
        // throw.
        if (string.IsNullOrEmpty(locale))
        {
            return;
        }
        
        var cultureInfo = new CultureInfo(locale);
        System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
        System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
    }

    private void CurrentDomainOnUnhandledException(object? sender, UnhandledExceptionEventArgs e)
    {
        var exception = e.ExceptionObject as Exception;
        // Non-Exception objects are ignored.
        if (exception == null) return;
        LogError(exception);
    }
    private void TaskSchedulerOnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        if (e.Observed)
        {
            return;
        }
        LogError(e.Exception);
        // Marked observed so the runtime no longer treats the fault as unobserved.
        e.SetObserved();
    }
    private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        if (e.Handled)
        {
            return;
        }
        LogError(e.Exception);
        // Setting Handled keeps the dispatcher running instead of ending the application.
        e.Handled = true;
    }

    private void LogError(Exception exception)
    {
        LogManager.GetCurrentClassLogger().Error(exception, exception.ToString());
    }

    /// <summary>
    /// WPF requires the main thread to be a single-threaded apartment.
    /// </summary>
    [STAThread]
    public static void Main()
    {
        // Velopack's startup handling runs before the WPF application object is created.
        Velopack.VelopackApp.Build().Run();
        new ControlApp().Run();
    }
}
