using AlbeDor.Hardware.Equipment.Licensing;

namespace AlbeDor.Model.Licensing
{
    public class LicenseController : ILicenseController
    {
        private readonly LicenseDemoService _licenseDemoService;
        private bool _isRunning = false;
        public event Action? LicenseChanged;
        public event Action? DemoModeExpired;

        /// <summary>
        /// Max amount of DMX addresses in current license
        /// </summary>
        public uint GetCurrentKeyDmxCount => 0;

        /// <summary>
        /// Max amount of channels in current license
        /// </summary>
        public uint GetCurrentKeyChannelsCount => 0;

        public LicenseController()
        {
            _licenseDemoService = new LicenseDemoService();
            CheckLicense();

            // Subscribed after CheckLicense runs. Callers subscribe only to this controller, which
            // relays the service's expiry.
            _licenseDemoService.DemoModeExpired += () => DemoModeExpired?.Invoke();
        }
          
        /// <summary>
        /// Demo mode is started (one hour of work)
        /// </summary>
        public bool IsDemoModeStarted => _licenseDemoService.IsDemoStarted;
        /// <summary>
        /// Demo mode is finished
        /// </summary>
        public bool IsDemoModeFinished => _licenseDemoService.IsDemoFinished;
        /// <summary>
        /// Usb key changed
        /// </summary>
        public bool IsKeyChanged { get; private set; } = false;

        public void StartControl()
        {
            // Repeated calls start the demo at most once per controller.
            if (_isRunning)
                return;

            _isRunning = true;
            StartDemoMode();
        }
         
        /// <summary>
        /// This call skips the _isRunning guard. The service ignores repeat starts, and after the
        /// demo has finished it raises expiry again instead of restarting.
        /// </summary>
        public void StartDemoMode()
        {
            _licenseDemoService.StartDemoMode();
        }

        public void CheckLicense()
        { 
        }
    }
}
