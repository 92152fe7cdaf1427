using System;

namespace AlbeDor.Hardware.Equipment.Licensing
{
    public interface ILicenseController
    {
        // Give note about License status change
        event Action LicenseChanged;
        /// <summary>
        /// Raised when the demo period ends, separate from LicenseChanged.
        /// </summary>
        event Action DemoModeExpired;

        // Current License info
        uint GetCurrentKeyDmxCount { get; }
        uint GetCurrentKeyChannelsCount { get; }

        // Start checking of a license
        void StartControl();

        void StartDemoMode();

        /// <summary>
        /// Started and finished are both reported, so a demo can show as started and also finished.
        /// </summary>
        bool IsDemoModeStarted { get; }

        bool IsDemoModeFinished { get; }

        // Return true if key status was changed
        bool IsKeyChanged { get; }

        // Info check
        void CheckLicense();
    }
}
