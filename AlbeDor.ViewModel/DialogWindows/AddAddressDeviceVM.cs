/*
 * Holds the form state for adding an addressed device and tells the view which fields to show.
 * Each setter stores its value and raises change notification. Choosing a protocol also recomputes
 * the ports count and refreshes the visibility and editability properties that depend on the
 * protocol. Only ArtNet is offered as a protocol choice.
 */
using System.Collections.Generic;
using System.Windows;
using AlbeDor.Global;
using AlbeDor.Model.Enums;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class AddAddressDeviceVM : BaseDialogViewModel
    {
        /// <summary>
        /// Fields set here give the form its starting values: port 502, USB instance 1, Modbus unit
        /// 1 and 16 discrete inputs. Fields with no value start at the type's default, so the
        /// protocol starts as the enum's zero value.
        /// </summary>
        private int _portAddress = 502;
        private int _usbInstance = 1;
        private byte _modbusUnitId = 1;
        private byte _discreteInputsCount = 16;
        private DmxSizeTypes _dmxSize;
        private int _portsCount;
        private bool _beginFromZero;
        private ProtocolType _protocolType;
        private string _ipAddress;

        public ProtocolType ProtocolType
        {
            get => _protocolType;
            // The ports count is set before the dependent notifications are raised. Choosing
            // ArtNet therefore sets PortsCount to 2, which raises its own notification, and then
            // refreshes ArtNetDeviceParamsVisibility, PortsCountVisibility and IsDmxEditable,
            // whose values depend only on ProtocolType.
            set
            {
                _protocolType = value;
                CheckPortsCountAvailability();
                NotifyPropertyChanged(nameof(ArtNetDeviceParamsVisibility));
                NotifyPropertyChanged(nameof(PortsCountVisibility));
                NotifyPropertyChanged(nameof(IsDmxEditable));
            }
        }
        public string IpAddress
        {
            get => _ipAddress;
            set
            {
                _ipAddress = value;
                NotifyPropertyChanged(nameof(IpAddress));
            }
        }
        public int UsbInstance
        {
            get => _usbInstance;
            set
            {
                _usbInstance = value;
                NotifyPropertyChanged(nameof(UsbInstance));
            }
        }
        public byte ModbusUnitId
        {
            get => _modbusUnitId;
            set
            {
                _modbusUnitId = value;
                NotifyPropertyChanged(nameof(ModbusUnitId));
            }
        }
        public DmxSizeTypes DmxSize
        {
            get => _dmxSize;
            set
            {
                _dmxSize = value;
                NotifyPropertyChanged(nameof(DmxSize));
            }
        }
        /// <summary>
        /// This is a computed property with no field behind it. It changes only through the
        /// ProtocolType setter, which raises its notification.
        /// </summary>
        public Visibility ArtNetDeviceParamsVisibility =>
            ProtocolType == ProtocolType.ArtNet
                ? Visibility.Visible
                : Visibility.Collapsed;
        /// <summary>
        /// The ports count field is shown for every protocol.
        /// </summary>
        public Visibility PortsCountVisibility => Visibility.Visible;
        public bool IsDmxEditable => ProtocolType == ProtocolType.ArtNet;
        /// <summary>
        /// A new list is built on each read, and it holds ArtNet as the only protocol choice.
        /// </summary>
        public List<ProtocolType> ProtocolTypes => [ProtocolType.ArtNet];
        /// <summary>
        /// The DMX size choices are all values of the DmxSizeTypes enum, as returned by the helper.
        /// </summary>
        public List<DmxSizeTypes> DmxSizeTypes => Helper.GetEnumValues<DmxSizeTypes>();
        public int PortsCount
        {
            get => _portsCount;
            set
            {
                _portsCount = value;
                NotifyPropertyChanged(nameof(PortsCount));
            }
        }
        public int PortAddress
        {
            get => _portAddress;
            set
            {
                _portAddress = value;
                NotifyPropertyChanged(nameof(PortAddress));
            }
        }
        public byte DiscreteInputsCount
        {
            get => _discreteInputsCount;
            set
            {
                _discreteInputsCount = value;
                NotifyPropertyChanged(nameof(DiscreteInputsCount));
            }
        }
        public bool BeginFromZero
        {
            get => _beginFromZero;
            set
            {
                _beginFromZero = value;
                NotifyPropertyChanged(nameof(BeginFromZero));
            }
        }
        /// <summary>
        /// Only ArtNet changes the count, setting it to 2. For any other protocol, PortsCount keeps
        /// its current value.
        /// </summary>
        private void CheckPortsCountAvailability()
        {
            if (ProtocolType == ProtocolType.ArtNet)
            {
                PortsCount = 2;
            }
        }
    }
}
