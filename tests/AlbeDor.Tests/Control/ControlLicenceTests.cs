using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Control.Licensing;
using AlbeDor.Hardware.Data.LCContainers;
using AlbeDor.Hardware.Equipment;
using AlbeDor.Hardware.Equipment.Settings;
using Xunit;
using Timer = System.Timers.Timer;

namespace AlbeDor.Tests.Control;

/// <summary>
/// The Control program with no licence key (the USB key reader finds none): its LicenseController runs
/// the one-hour demo and HardwareManager sends frames to the devices (an Art-Net node: a UDP socket of
/// the test on 127.0.0.1) only while the demo runs. The demo ends when its one-shot timer elapses; the
/// test sets that timer's interval to a millisecond instead of waiting the hour. No key is made.
/// </summary>
public class ControlLicenceTests : IDisposable
{
    private readonly UdpClient _node = new(new IPEndPoint(IPAddress.Loopback, 0));
    private readonly string _settingsFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public void Dispose() => _node.Dispose();

    [Fact]
    public async Task SendFrame_WithoutAKey_ReachesTheDevicesWhileTheDemoRunsAndNotAfterItEnds()
    {
        var licence = new LicenseController();
        var manager = CreateManager(licence);

        Assert.True(manager.IsDemoModeStarted);
        Assert.False(manager.IsDemoModeFinished);
        Assert.Equal(0u, manager.GetLicensedDmxCount);
        manager.SendFrame([200]);
        Assert.Equal(200, (await ReceiveAsync())[18]);

        await EndDemoAsync(licence, manager);

        Assert.True(manager.IsDemoModeFinished);
        Assert.False(manager.LicenseKeyChanged);
        manager.SendFrame([200]);
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => ReceiveAsync(500));
    }

    /// <summary>
    /// Lets the demo's own timer elapse now and waits for the hardware manager to hear of it.
    /// </summary>
    private static async Task EndDemoAsync(LicenseController licence, HardwareManager manager)
    {
        var ended = new TaskCompletionSource();
        manager.LicenseChanged += () => ended.TrySetResult();
        var demoService = typeof(LicenseController)
            .GetField("_licenseDemoService", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(licence)!;
        var demoTimer = (Timer)demoService.GetType()
            .GetField("_demoTimer", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(demoService)!;
        Assert.Equal(TimeSpan.FromHours(1).TotalMilliseconds, demoTimer.Interval);

        demoTimer.Interval = 1;

        await ended.Task.WaitAsync(TimeSpan.FromSeconds(5));
    }

    private HardwareManager CreateManager(LicenseController licence)
    {
        var settings = new HardwareSettings();
        settings.IpAddress.Value = "127.0.0.1";
        var settingsService = new SettingsService { ApplicationSettingsPath = _settingsFolder };
        settingsService.Register(SettingsType.Hardware, settings, "HardwareSettings");
        var manager = new HardwareManager(licence, settingsService);

        var universe = new LCUniverse(0, 512);
        universe.Add(0, 1, 0);
        var device = new LCArtNetDevice((IPEndPoint)_node.Client.LocalEndPoint!);
        device.AddUniverse(universe, 3);
        var map = new LCMap();
        map.Add(device);
        manager.SetMap(map, 1);
        return manager;
    }

    private async Task<byte[]> ReceiveAsync(int milliseconds = 3000)
    {
        using var timeout = new CancellationTokenSource(milliseconds);
        return (await _node.ReceiveAsync(timeout.Token)).Buffer;
    }
}
