/*
 * Combines a key service and a demo service behind one controller. The key is checked at
 * construction, and both services' events are passed on. Demo mode starts when control first
 * starts without a valid license. IsKeyChanged becomes true on the first key-change notification,
 * and nothing here clears it.
 */
using System;
using AlbeDor.Hardware.Equipment.Licensing;
using AlbeDor.Model.Licensing;

namespace AlbeDor.Control.Licensing;

public class LicenseController : ILicenseController
{
    private readonly LicenseService _licenseService;

    private readonly LicenseDemoService _licenseDemoService;

    private bool _isRunning;

    public event Action? LicenseChanged;

    public event Action? DemoModeExpired;

    public uint GetCurrentKeyDmxCount => _licenseService.CurrentLicense.DmxCount;
    
    public uint GetCurrentKeyChannelsCount => _licenseService.CurrentLicense.ChannelsCount;

    public LicenseController()
    {
        _licenseService = new LicenseService();
        _licenseDemoService = new LicenseDemoService();

        // This runs before the handler below is attached. A key change raised during this first
        // check therefore neither sets IsKeyChanged nor reaches subscribers.
        CheckLicense();

        _licenseService.LicenseChanged += () =>
        {
            IsKeyChanged = true;
            LicenseChanged?.Invoke();
        };

        _licenseDemoService.DemoModeExpired += () => DemoModeExpired?.Invoke();
    }

    public bool IsDemoModeStarted => _licenseDemoService.IsDemoStarted;

    public bool IsDemoModeFinished => _licenseDemoService.IsDemoFinished;

    public bool IsKeyChanged { get; private set; }

    public void StartControl()
    {
        // Only the first call checks validity, so a license that becomes invalid later does not
        // start demo mode through this path.
        if (_isRunning)
            return;

        _isRunning = true;

        if (!_licenseService.CurrentLicense.IsValid)
            StartDemoMode();
    }

    /// <summary>
    /// Public, so callers can start demo mode directly even when the current license is valid.
    /// </summary>
    public void StartDemoMode()
    {
        _licenseDemoService.StartDemoMode();
    }

    public void CheckLicense()
    {
        _licenseService.CheckLicenseKey();
    }
}
