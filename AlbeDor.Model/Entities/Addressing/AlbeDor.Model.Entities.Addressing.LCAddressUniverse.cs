using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Enums;

namespace AlbeDor.Model.Entities.Addressing
{
    /// <summary>
    /// A DMX universe: UId is the universe number sent to the devices, DmxSize its channel count.
    /// The lamps addressed in it are its LCAddressLamp children.
    /// </summary>
    public class LCAddressUniverse : LCAddressObject, ISaveLoad
    {
        /// <summary>
        /// Raised when the universe or the lamps in it changed.
        /// </summary>
        public event Action UniverseChanged;

        [SaveLoad]
        private int _uId;

        private LCAddressUniverse()
        {
        }

        public LCAddressUniverse(int parentId, int uId)
        {
            SaveParentId = parentId;
            _uId = uId;
        }

        public int UId
        {
            get => _uId;
            set
            {
                if (_uId == value) return;
                _uId = value;
                RaiseUniverseChanged();
            }
        }

        [SaveLoad]
        public DmxSizeTypes DmxSize { get; set; } = DmxSizeTypes.Dmx512;

        /// <summary>
        /// The name with the universe number, e.g. "Universe_1 [3]".
        /// </summary>
        public override string DisplayName => $"{Name} [{UId}]";

        public void RaiseUniverseChanged()
        {
            UniverseChanged?.Invoke();
            OnNameChanged();
        }

        public override void UnsubscribeAllEvents()
        {
            UniverseChanged = null;
        }

        public void Save(string projectFolderPath)
        {
        }

        public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
        }
    }
}
