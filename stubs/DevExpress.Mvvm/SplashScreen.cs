// Stand-in for DevExpress.Mvvm (not served by any registry): the splash screen's view model, state
// and service interface, written from this project's callers (the start-up splash, the wait
// indicators, MainWindowViewModel).
namespace DevExpress.Mvvm
{
    public enum SplashScreenState
    {
        Showing,
        Shown,
        Closing,
        Closed
    }

    /// <summary>
    /// A view's splash screen service, found through the view model's ServiceContainer.
    /// </summary>
    public interface ISplashScreenManagerService
    {
        SplashScreenState State { get; }
    }

    /// <summary>
    /// What a splash screen or wait indicator shows: the status line and the copyright.
    /// </summary>
    public class DXSplashScreenViewModel : BindableBase
    {
        public string Status
        {
            get => GetValue<string>(nameof(Status));
            set => SetValue(value, nameof(Status));
        }

        public string Copyright
        {
            get => GetValue<string>(nameof(Copyright));
            set => SetValue(value, nameof(Copyright));
        }
    }
}
