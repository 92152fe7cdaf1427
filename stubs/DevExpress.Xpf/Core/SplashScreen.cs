// Plain stand-in for the DevExpress.Xpf.Core splash screens (not served by any registry): thin WPF
// types that let the project's code compile and run; no vendor code. The splash window is shown on
// the calling (UI) thread; a wait indicator is a small window with the view model's status text.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;

namespace DevExpress.Xpf.Core
{
    /// <summary>A borderless window used as a splash screen.</summary>
    public class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }

    /// <summary>
    /// A view's splash screen service, declared in its Interaction.Behaviors so that the view
    /// model's ServiceContainer finds it. It shows no splash screen of its own, so it stays Closed.
    /// </summary>
    public class SplashScreenManagerService : ServiceBase, ISplashScreenManagerService
    {
        public SplashScreenState State => SplashScreenState.Closed;
    }

    /// <summary>Which windows are disabled while a splash screen is shown.</summary>
    public enum InputBlockMode
    {
        None,
        Owner,
        Window,
        WindowContent,
        WindowAndOwner,
        WholeApplication
    }

    public class SplashScreenManager
    {
        private static readonly List<SplashScreenManager> _active = new List<SplashScreenManager>();

        private readonly Func<Window> _createWindow;
        private DispatcherTimer _delayTimer;
        private Window _owner;
        private InputBlockMode _inputBlock;

        private SplashScreenManager(Func<Window> createWindow, DXSplashScreenViewModel viewModel)
        {
            _createWindow = createWindow;
            ViewModel = viewModel ?? new DXSplashScreenViewModel();
        }

        public DXSplashScreenViewModel ViewModel { get; }

        public SplashScreenState State { get; private set; } = SplashScreenState.Closed;

        /// <summary>The window of the last Show; null before the first Show.</summary>
        public Window SplashScreenWindow { get; private set; }

        public static SplashScreenManager Create(Func<Window> createSplashScreen, DXSplashScreenViewModel viewModel = null) =>
            new SplashScreenManager(createSplashScreen, viewModel);

        /// <summary>A manager whose window shows the view model's Status under an indeterminate progress bar.</summary>
        public static SplashScreenManager CreateWaitIndicator(DXSplashScreenViewModel viewModel = null, bool topmost = true) =>
            new SplashScreenManager(() => CreateWaitIndicatorWindow(topmost), viewModel);

        /// <summary>Shows the splash screen at once, centred on the screen.</summary>
        public void ShowOnStartup(bool autoClose = true)
        {
            Show(null, WindowStartupLocation.CenterScreen, false, InputBlockMode.None, 0);
        }

        /// <summary>
        /// Creates the window at once and shows it after showDelay milliseconds, unless it has been
        /// closed in the meantime.
        /// </summary>
        public void Show(Window owner = null, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner,
            bool trackOwnerPosition = true, InputBlockMode inputBlock = InputBlockMode.None, int showDelay = 0)
        {
            Close();
            var window = _createWindow();
            window.DataContext = ViewModel;
            if (owner != null && owner.IsLoaded)
            {
                window.Owner = owner;
                window.WindowStartupLocation = startupLocation;
            }
            else if (window.WindowStartupLocation == WindowStartupLocation.CenterOwner)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            SplashScreenWindow = window;
            _owner = owner;
            _inputBlock = inputBlock;
            State = SplashScreenState.Showing;
            _active.Add(this);

            if (showDelay <= 0)
            {
                Display();
                return;
            }
            _delayTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(showDelay) };
            _delayTimer.Tick += (s, e) => Display();
            _delayTimer.Start();
        }

        private void Display()
        {
            StopTimer();
            if (State != SplashScreenState.Showing || SplashScreenWindow == null)
                return;
            if (_owner != null && _inputBlock != InputBlockMode.None)
                _owner.IsEnabled = false;
            SplashScreenWindow.Show();
            State = SplashScreenState.Shown;
        }

        public void Close()
        {
            StopTimer();
            if (State == SplashScreenState.Closed)
                return;
            State = SplashScreenState.Closing;
            if (_owner != null)
                _owner.IsEnabled = true;
            SplashScreenWindow?.Close();
            _active.Remove(this);
            State = SplashScreenState.Closed;
        }

        /// <summary>Closes every splash screen and wait indicator that is showing.</summary>
        public static void CloseAll(bool closeAnimated = true)
        {
            foreach (var manager in _active.ToArray())
                manager.Close();
        }

        private void StopTimer()
        {
            _delayTimer?.Stop();
            _delayTimer = null;
        }

        private static Window CreateWaitIndicatorWindow(bool topmost)
        {
            var status = new TextBlock { Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.Wrap };
            status.SetBinding(TextBlock.TextProperty, new Binding(nameof(DXSplashScreenViewModel.Status)));
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(status);
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 6 });
            return new SplashScreenWindow { Content = panel, Topmost = topmost, MinWidth = 200 };
        }
    }
}
