/*
 * Holds an editable copy of the streaming settings: frame sync, DMX frame rate and IP address. The
 * constructor copies the values out of HardwareSettings, and the setters change only the local
 * fields. Nothing is written back until Save is called. The constructor also takes a one-time
 * snapshot of the machine's usable IPv4 addresses to offer as choices.
 */
#region
using AlbeDor.Hardware.Equipment.Settings;
using AlbeDor.ViewModel.Base;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
#endregion

namespace AlbeDor.ViewModel.Controls
{
    public class StreamingSettingsVM : Notifier
    {
        private readonly HardwareSettings _hardwareSettings;
        public StreamingSettingsVM(HardwareSettings hardwareSettings)
        {
            _hardwareSettings = hardwareSettings;
            _useFrameSync = (bool)hardwareSettings.UseFrameSync;
            _fps = (int)hardwareSettings.DmxFps;
            _ipAddress = (string)hardwareSettings.IpAddress;
            List<string> list = new List<string>();
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in networkInterfaces)
            {
                // 过滤掉回环接口和非multicast接口
                if (ni.SupportsMulticast && ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    var interfaceProperties = ni.GetIPProperties();
                    // Only IPv4 (InterNetwork) unicast addresses are collected. An interface can
                    // add several entries, and if no interface qualifies the array is empty.
                    for (int i = 0; i < interfaceProperties.UnicastAddresses.Count; i++)
                    {
                        if (interfaceProperties.UnicastAddresses[i].Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            IPAddress localIP = ni.GetIPProperties().UnicastAddresses[i].Address;
                            list.Add($"{localIP}");
                        }
                    }
                }
            }
            // Computed once here and never refreshed, so interfaces that come up later do not
            // appear. IpAddress is not checked against this list.
            AvailableIpAddresses = list.ToArray();
        }
        private bool _useFrameSync;
        public bool UseFrameSync
        {
            get => _useFrameSync;
            set
            {
                _useFrameSync = value;
                NotifyPropertyChanged();
            }
        }

        private int _fps;
        public int Fps
        {
            get => _fps;
            set
            {
                _fps = value;
                NotifyPropertyChanged();
            }
        }

        private string _ipAddress;
        public string IpAddress
        {
            get => _ipAddress;
            set
            {
                _ipAddress = value;
                NotifyPropertyChanged();
            }
        }
        public string[] AvailableIpAddresses { get; }
        /// <summary>
        /// Writes all three fields back through each setting's Value. Dropping the view model
        /// without calling Save discards the edits.
        /// </summary>
        public void Save()
        {
            _hardwareSettings.DmxFps.Value = _fps;
            _hardwareSettings.UseFrameSync.Value = _useFrameSync;
            _hardwareSettings.IpAddress.Value = _ipAddress;
        }
    }
}
