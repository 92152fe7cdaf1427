using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Enums;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Entities.Addressing
{
    /// <summary>
    /// An output of a device (its parent), bound to one universe of the same DMX size. The universe
    /// is saved as its id and found again on load.
    /// </summary>
    public class LCAddressDevicePort : LCAddressObject, ISaveLoad
    {
        public event Action UniverseChanged;

        private LCAddressUniverse _universe;

        [SaveLoad]
        private int _saveUniverseId;

        private LCAddressDevicePort()
        {
        }

        public LCAddressDevicePort(int parentId, int portNumber, DmxSizeTypes dmxSize)
        {
            SaveParentId = parentId;
            PortNumber = portNumber;
            DmxSize = dmxSize;
        }

        [SaveLoad]
        public int PortNumber { get; set; }

        [SaveLoad]
        public DmxSizeTypes DmxSize { get; set; } = DmxSizeTypes.Dmx512;

        /// <summary>
        /// Null when the port has no universe.
        /// </summary>
        public LCAddressUniverse Universe
        {
            get => _universe;
            set
            {
                if (_universe == value) return;
                _universe = value;
                UniverseChanged?.Invoke();
                OnNameChanged();
            }
        }

        /// <summary>
        /// A port without its own name is shown by its number, e.g. "Port 2".
        /// </summary>
        public override string DisplayName => string.IsNullOrEmpty(Name) ? $"{Resources.Entity_AddressDevicePort} {PortNumber}" : Name;

        public override void UnsubscribeAllEvents()
        {
            UniverseChanged = null;
        }

        public void Save(string projectFolderPath)
        {
            _saveUniverseId = _universe?.Id ?? 0;
        }

        public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            _universe = _saveUniverseId == 0
                ? null
                : primitives.OfType<LCAddressUniverse>().FirstOrDefault(x => x.Id == _saveUniverseId);
        }
    }
}
