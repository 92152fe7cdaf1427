/*
 * Edits the Modbus connection settings. The constructor copies each setting's current value into a
 * local field. The properties change only those fields, with change notification, and Save writes
 * all five back to the settings object. The constructor also lists this machine's IPv4 addresses
 * once, to offer as choices for IpAddress.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections.Generic;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.Settings;

namespace AlbeDor.ViewModel.Controls
{
    public class ModbusSettingsVM : Notifier
    {
        private readonly ModbusSettings _modbusSettings;
        private bool _enabled;
        private string _ipAddress;
        private int _portNumber;
        private int _coilsPerGroup;
        private int _unitId;
        public ModbusSettingsVM(ModbusSettings modbusSettings)
        {
            _modbusSettings = modbusSettings;
            // Until Save is called, edits stay in these fields and the settings object keeps its
            // old values. Dropping the view model without saving discards the edits.
            _enabled = modbusSettings.Enabled.Value;
            _ipAddress = modbusSettings.IpAddress.Value;
            _portNumber = modbusSettings.Port.Value;
            _coilsPerGroup = modbusSettings.CoilPerGroup.Value;
            _unitId = modbusSettings.UnitId.Value;

            List<string> ips = new List<string>();

            // Only interfaces that are up and report multicast support are scanned, and only their
            // IPv4 unicast addresses are kept. An interface with two such addresses adds two
            // entries.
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

            // The list is taken once and never refreshed. It is empty when no interface qualifies.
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
        public int CoilsPerGroup
        {
            get
            {
                return _coilsPerGroup;
            }
            set
            {
                _coilsPerGroup = value;
                NotifyPropertyChanged(nameof(CoilsPerGroup));
            }
        }
        public int UnitId
        {
            get
            {
                return _unitId;
            }
            set
            {
                _unitId = value;
                NotifyPropertyChanged(nameof(UnitId));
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
        public string[] AvailableIpAddresses { get; }
        /// <summary>
        /// Writes every field, changed or not, exactly as it stands. No check is made here on the
        /// port, unit id or coil count ranges.
        /// </summary>
        public void Save()
        {
            _modbusSettings.Enabled.Value = Enabled;
            _modbusSettings.IpAddress.Value = IpAddress;
            _modbusSettings.Port.Value = PortNumber;
            _modbusSettings.CoilPerGroup.Value = CoilsPerGroup;
            _modbusSettings.UnitId.Value = UnitId;
        }
    }
}
