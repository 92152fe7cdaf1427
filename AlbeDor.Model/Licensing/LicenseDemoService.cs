/*
 * Runs a single demo period. StartDemoMode arms a one-shot timer, and when it elapses the service
 * marks the demo finished and raises DemoModeExpired. A second start while the demo runs does
 * nothing. Any start after the demo has ended raises the expiry event again at once instead of
 * re-arming the timer.
 */
using System.Timers;
using Timer = System.Timers.Timer;

namespace AlbeDor.Model.Licensing
{
    public class LicenseDemoService
    {
        /// <summary>
        /// The expression evaluates to 3,600,000 milliseconds, which is one hour.
        /// </summary>
        private const int EnabledDemoInterval = (0 * 24 * 60 * 60 + 1 * 60 * 60 + 0 * 60 + 0) * 1000; // 0 Days 1 Hour 0 Minutes
        private Timer _demoTimer;

        public event Action? DemoModeExpired;
        public bool IsDemoStarted { get; private set; } = false;
        public bool IsDemoFinished { get; private set; } = false;

        public void StartDemoMode()
        {
            if (IsDemoStarted)
                return;
            if (IsDemoFinished)
            {
                DemoModeExpired?.Invoke();
                return;
            }

            _demoTimer = new Timer(EnabledDemoInterval);
            // With AutoReset off, the timer fires only once. Elapsed runs on a thread pool thread,
            // so DemoModeExpired subscribers are called off the caller's thread.
            _demoTimer.AutoReset = false;
            _demoTimer.Elapsed += Timer_Elapsed;
            IsDemoStarted = true;
            _demoTimer.Start();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            IsDemoFinished = true;
            IsDemoStarted = false;
            DemoModeExpired?.Invoke();
        }
    }
}
