// Stand-in for the USB licence-key device service (the key reader no registry serves): it always finds
// no key, so CurrentLicense stays the empty licence, the licence check stays in force and the Control
// program runs in demo mode. It makes no key and lets nothing pass the check. It is compiled into
// AlbeDor.Control (006), whose License type it hands out.
using System;

namespace AlbeDor.Control.Licensing;

public class LicenseService
{
    /// <summary>The licence read from the key: the empty licence, since no key is found.</summary>
    public License CurrentLicense { get; private set; } = License.EmptyLicense();

    /// <summary>Raised when the key read changes; with no key device it is never raised.</summary>
    public event Action? LicenseChanged;

    /// <summary>Looks for the key: there is none, so the licence is the empty one.</summary>
    public void CheckLicenseKey()
    {
        CurrentLicense = License.EmptyLicense();
    }
}
