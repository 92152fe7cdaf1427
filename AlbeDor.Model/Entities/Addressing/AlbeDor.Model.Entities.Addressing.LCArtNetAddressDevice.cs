using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Model.Enums;

namespace AlbeDor.Model.Entities.Addressing
{
    /// <summary>
    /// An Art-Net node reached at IpAddress; each of its ports sends one universe.
    /// </summary>
    public class LCArtNetAddressDevice : LCAddressDevice
    {
        private LCArtNetAddressDevice() : base(0, 0, Array.Empty<int>())
        {
        }

        public LCArtNetAddressDevice(int id, int parentId, List<LCAddressDevicePort> ports) : base(id, parentId, ports)
        {
        }

        public override ProtocolType Protocol => ProtocolType.ArtNet;

        [SaveLoad]
        public string IpAddress { get; set; }

        /// <summary>
        /// The answer to the last ping of IpAddress: null before the first ping.
        /// </summary>
        public bool? IsAvailable { get; private set; }

        /// <summary>
        /// Keeps the ping answer and lets the views show it.
        /// </summary>
        public void SetAvailable(bool isAvailable)
        {
            if (IsAvailable == isAvailable) return;
            IsAvailable = isAvailable;
            OnNameChanged();
        }

        /// <summary>
        /// The name and the address, e.g. "Device_1 (192.168.0.10)"; a device that did not answer
        /// its last ping is marked with "!".
        /// </summary>
        public override string ToString() => $"{DisplayName} ({IpAddress}){(IsAvailable == false ? " !" : string.Empty)}";
    }
}
