/*
 * Starts the Avalonia application. Initialize loads the XAML. Once the framework is ready, views
 * are registered with the static view locator found among the app's data templates, and
 * localization is set up from the executing assembly's name in en-US. Then the root view for the
 * platform's lifetime (a desktop window or a single view) is created with a new MainViewModel.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using AlbeDor.ShaderEditor.ViewModels;
using System.Linq;
using AlbeDor.ShaderEditor.ViewLocator;
using System.Reflection;
using Talneto.LocalizationService.Core.Localization;
using AlbeDor.ShaderEditor.Views;

namespace AlbeDor.ShaderEditor;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        AddViews();

        // A null assembly name becomes an empty string before it is passed to the localizer.
        var assemblyName = Assembly.GetExecutingAssembly().GetName().Name ?? string.Empty;
        LocalizationManager.Initialize(assemblyName, "en-US");
        LocalizationManager.Localizer.SwitchLanguage("en-US");

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = new MainWindow
            {
                DataContext = new MainViewModel()
            };
        }
        else if (ApplicationLifetime is ISingleViewApplicationLifetime singleViewPlatform)
        {
            singleViewPlatform.MainView = new MainView
            {
                DataContext = new MainViewModel()
            };
        }
        base.OnFrameworkInitializationCompleted();
    }

    private void AddViews()
    {
        // Only the first IStaticViewLocator in the data templates gets views registered. If there
        // is none, registration is skipped.
        var viewLocator = DataTemplates.OfType<IStaticViewLocator>()
            .FirstOrDefault();
        if (viewLocator != null)
        {
            DefaultViewRegistrator defaultViewRegistrator = new DefaultViewRegistrator();
            defaultViewRegistrator.RegisterViews(viewLocator);
        }
    }
}
