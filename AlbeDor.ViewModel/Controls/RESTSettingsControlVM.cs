/*
 * Edits the REST service's enabled flag, address and port. Values are copied from RESTSettings
 * into fields on construction, changed through notifying properties, and written back only by
 * Save. The constructor also collects this machine's IPv4 addresses once for the address choice
 * list.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Windows;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.Settings;

namespace AlbeDor.ViewModel.Controls
{
    public class RESTSettingsControlVM : Notifier
    {
        private readonly RESTSettings _restSettings;
        private bool _enabled;
        private string _ipAddress;
        private int _portNumber;

        public RESTSettingsControlVM(RESTSettings restSettings)
        {
            _restSettings = restSettings;
            // Edits stay in these fields until Save, and the settings object is untouched before
            // then.
            _enabled = restSettings.Enabled.Value;
            _ipAddress = restSettings.IpAddress.Value;
            _portNumber = restSettings.Port.Value;

            List<string> ips = new List<string>();

            // Only interfaces that are up and multicast-capable are scanned, and only their IPv4
            // unicast addresses are kept. The result is empty if none qualify.
            foreach(NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if(ni.SupportsMulticast && ni.OperationalStatus == OperationalStatus.Up)
                {
                    IPInterfaceProperties properties = ni.GetIPProperties();
                    for(int i = 0; i < properties.UnicastAddresses.Count; i++)
                    {
                        if(properties.UnicastAddresses[i].Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            IPAddress ipAddress = ni.GetIPProperties().UnicastAddresses[i].Address;
                            ips.Add(ipAddress.ToString());
                        }
                    }
                }
            }

            AvailableIpAddresses = ips.ToArray();
        }

        public bool Enabled
        {
            get 
            {
                return _enabled; 
            }
            set 
            { 
                _enabled = value; 
                NotifyPropertyChanged(nameof(Enabled));
            }
        }
        public int PortNumber
        {
            get
            {
                return _portNumber;
            }
            set
            {
                _portNumber = value;
                NotifyPropertyChanged(nameof(PortNumber));
            }
        }
        public string IpAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
                NotifyPropertyChanged(nameof(IpAddress));
            }
        }
        /// <summary>
        /// Fixed at construction, so an interface that comes up later is not listed.
        /// </summary>
        public string[] AvailableIpAddresses { get; }
        /// <summary>
        /// Writes all three values as they stand, whether or not they changed.
        /// </summary>
        public void Save()
        {
            _restSettings.Enabled.Value = Enabled;
            _restSettings.IpAddress.Value = IpAddress;
            _restSettings.Port.Value = PortNumber;
        }
    }
}
