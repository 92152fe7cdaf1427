/*
 * Turns frames handed in by callers into timed Art-Net output, gated by license state.
 * HardwareManager copies the frame sync, IP address and frame-rate settings into a SynchroSender
 * at construction and whenever they change. SetMap must come before frames can go out, because the
 * sender's timer starts only once a map is set. SendFrame drops frames while the license key has
 * changed or demo mode has finished; otherwise the frame is queued. On each timer tick one queued
 * frame is dequeued and pushed to every Art-Net device in the map through the current gateway.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Hardware.Data;
using AlbeDor.Hardware.Data.LCContainers;
using AlbeDor.Hardware.Equipment.Interfaces;
using AlbeDor.Hardware.Equipment.Licensing;
using AlbeDor.Hardware.Equipment.Models.Gateway;
using AlbeDor.Hardware.Equipment.Settings;
using System.Timers;
using NLog;
using Timer = System.Timers.Timer;

namespace AlbeDor.Hardware.Equipment
{
    public class HardwareManager : IHardwareManager
    {
        private int _totalFootPrint;
        private readonly SynchroSender _synchroSender;
        private readonly ILicenseController _licenseController;
        private readonly HardwareSettings _hardwareSettings;
        public event Action? LicenseChanged;

        public HardwareManager(ILicenseController licenseController, ISettingsService settingsService)
        {
            // A null result leaves the manager without settings: the sender's timer is then never
            // created, so queued frames are never sent.
            _hardwareSettings = (HardwareSettings?)settingsService.GetSettings(SettingsType.Hardware);
            if (_hardwareSettings is not null)
            {
                _hardwareSettings.SettingChanged += OnHardwareSettingsChanged;
            }

            _synchroSender = new SynchroSender();

            _licenseController = licenseController;
            _licenseController.DemoModeExpired += LicenseController_LicenseChanged;
            _licenseController.LicenseChanged += LicenseController_LicenseChanged;
            _licenseController.StartControl();
            // Applies the current settings once; setting Fps here is what creates the sender's
            // timer.
            OnHardwareSettingsChanged(this, EventArgs.Empty);
        }

        private void OnHardwareSettingsChanged(object? sender, EventArgs e)
        {
            if (_hardwareSettings is null)
            {
                return;
            }

            _synchroSender.UseFrameSync = _hardwareSettings.UseFrameSync.Value;
            _synchroSender.IpAddress = _hardwareSettings.IpAddress.Value;
            _synchroSender.Fps = _hardwareSettings.DmxFps.Value;
        }

        private void SendSwitchOffForAllDevices()
        {
            // All zeros, sized by the last SetMap footprint; before any SetMap the frame is empty.
            var frame = new byte[_totalFootPrint];
            SendFrame(frame);
        }

        public void SetMap(LCMap lcmap, int totalFootprint)
        {
            _totalFootPrint = totalFootprint;
            // Reset runs before the new map is stored, so frames queued for the old layout are
            // discarded and the timer stays stopped until the next Send.
            _synchroSender.Reset();
            _synchroSender.SetMap(lcmap);
        }

        public void SendFrame(byte[] frame)
        {
            // The switch-off frame sent on license events passes through this same check.
            if (LicenseKeyChanged || IsDemoModeFinished)
            {
                return;
            }

            _synchroSender.Send(frame);
        }

        /// <summary>
        /// Searches every interface for an IPv4 unicast address equal to ipAddress and returns its
        /// mask; with no match it returns IPAddress.None, which is 255.255.255.255.
        /// </summary>
        public static IPAddress GetIPMask(IPAddress ipAddress)
        {
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                var ipInterfaceProperties = networkInterface.GetIPProperties();
                for (var i = 0; i < ipInterfaceProperties.UnicastAddresses.Count; i++)
                {
                    if (ipInterfaceProperties.UnicastAddresses[i].Address.AddressFamily == AddressFamily.InterNetwork &&
                        Equals(ipAddress, networkInterface.GetIPProperties().UnicastAddresses[i].Address))
                    {
                        return networkInterface.GetIPProperties().UnicastAddresses[i].IPv4Mask;
                    }
                }
            }

            return IPAddress.None;
        }

        /// <summary>
        /// Queues a switch-off frame before notifying listeners, so devices go dark on license
        /// events whenever sending is still allowed.
        /// </summary>
        private void LicenseController_LicenseChanged()
        {
            SendSwitchOffForAllDevices();
            LicenseChanged?.Invoke();
        }

        /// <summary>
        /// These members pass license state and actions straight through to the license controller.
        /// </summary>
        public uint GetLicensedChannelsCount => _licenseController.GetCurrentKeyChannelsCount;
        public uint GetLicensedDmxCount => _licenseController.GetCurrentKeyDmxCount;
        public bool LicenseKeyChanged => _licenseController.IsKeyChanged;
        public bool IsDemoModeFinished => _licenseController.IsDemoModeFinished;
        public bool IsDemoModeStarted => _licenseController.IsDemoModeStarted;
        public void ActivateDemoMode() => _licenseController.StartDemoMode();
    }

    /// <summary>
    /// Buffers frames and sends them at a fixed rate. Any change to Fps or IpAddress stops the
    /// timer, and only the next Send starts it again.
    /// </summary>
    public class SynchroSender
    {
        private const int DmxBufferSize = 2;
        /// <summary>
        /// The queue is created with room for two frames.
        /// </summary>
        private readonly FixedSizedQueue<byte[]> _dmxBuffers = new(DmxBufferSize);
        private int _fps = 24;
        
        private AlbeDor.Hardware.Equipment.Models.Gateway.ArtNetGateway? ArtNetGateway
        {
            get => _artNetGateway;
            // Disposing the old gateway first keeps only one Art-Net socket open.
            set
            {
                _artNetGateway?.Dispose();
                _artNetGateway = value;
            }
        }
        private ArtNetGateway? _artNetGateway;
        private LCMap? _lcMap;
        public bool UseFrameSync { get; set; }
        private Timer? _timer;
        public int Fps
        {
            get => _fps;
            // Each set replaces the timer with a new stopped one. Fps must be positive: 24 gives
            // an interval of 1000 / 24 ≈ 41.7 ms.
            set
            {
                _fps = value;
                InitTimer();
            }
        }

        private string? _ipAddress = null;
        /// <summary>
        /// Write-only. A null or unchanged value is ignored. An address that fails to parse is
        /// still stored but leaves the previous gateway in place. Until an address parses, the
        /// gateway is null and every Art-Net device is logged as unknown on each tick.
        /// </summary>
        public string IpAddress 
        {
            set
            {
                if (_ipAddress == value || value is null)
                {
                    return;
                }
                _ipAddress = value;
                _timer?.Stop();

                if(IPAddress.TryParse(_ipAddress.Trim(), out var ip))
                {
                    var mask = HardwareManager.GetIPMask(ip);
                    ArtNetGateway = new ArtNetGateway(ip, mask);
                }
            } 
        }

        private void InitTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Elapsed -= TimerOnElapsed;
            }
            _timer = new Timer(1000f / Fps);
            _timer.Elapsed += TimerOnElapsed;
        }

        public void SetMap(LCMap lcmap)
        {
            _lcMap = lcmap;
        }

        public void Reset()
        {
            _dmxBuffers.Clear();
            _timer?.Stop();
        }

        public void Send(byte[] buffer)
        {
            _dmxBuffers.Enqueue(buffer);
            // Starts only a timer that exists and is stopped, and only once a map is set.
            if (_timer is { Enabled: false } && _lcMap is not null)
            {
                _timer?.Start();
            }
        }

        private void TimerOnElapsed(object? sender, ElapsedEventArgs elapsedEventArgs)
        {
            // An empty queue makes a tick do nothing; the timer keeps running.
            if (!_dmxBuffers.TryDequeue(out var frame)) return;

            SendFrame(frame);
            if (UseFrameSync)
            {
                // The sync packet follows the DMX packets for all devices, so receivers can apply
                // the whole frame together.
                ArtNetGateway?.SendFrameSync();
            }
        }

        private void SendFrame(byte[] frame)
        {
            foreach (var device in _lcMap!.Devices)
            {
                // Devices with no universes are skipped without a warning.
                if (device.Universes.Count == 0) continue;

                // Only LCArtNetDevice instances are routed to the Art-Net gateway; every other
                // device type is logged as unknown.
                var gateway = device is LCArtNetDevice ? ArtNetGateway : (IHardwareGateway?)null;
                if (gateway is not null)
                {
                    gateway.SendDmx(device, frame);
                }
                else
                {
                    LogManager.GetCurrentClassLogger().Warn($"unknown gateway {device}");
                }
            }
        }
    }
}
