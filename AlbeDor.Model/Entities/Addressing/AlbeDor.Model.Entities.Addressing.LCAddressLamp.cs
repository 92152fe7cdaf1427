using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.Model.Entities.Addressing
{
    /// <summary>
    /// A lamp's place in a universe (its parent): the first DMX channel, counted from 0, and the
    /// number of channels it takes, one per colour of each pixel. IsReverse means the lamp is fed
    /// from its last pixel.
    /// </summary>
    public class LCAddressLamp : LCAddressObject, ISaveLoad
    {
        public event Action<LCAddressLamp> IsAddressChanged;
        public event Action<LCAddressLamp> IsReverseChanged;

        [SaveLoad]
        private int _lampAddress;
        [SaveLoad]
        private bool _isReverse;

        private LCAddressLamp()
        {
        }

        public LCAddressLamp(int lampId, int parentId, int lampAddress, int pixelsCount, int colorsCount)
        {
            LampId = lampId;
            SaveParentId = parentId;
            _lampAddress = lampAddress;
            PixelsCount = pixelsCount;
            ColorsCount = colorsCount;
        }

        [SaveLoad]
        public int LampId { get; private set; }

        [SaveLoad]
        public int PixelsCount { get; private set; }

        [SaveLoad]
        public int ColorsCount { get; private set; }

        public int LampAddress
        {
            get => _lampAddress;
            set
            {
                if (_lampAddress == value) return;
                _lampAddress = value;
                IsAddressChanged?.Invoke(this);
            }
        }

        public bool IsReverse
        {
            get => _isReverse;
            set
            {
                if (_isReverse == value) return;
                _isReverse = value;
                IsReverseChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Channels the lamp takes: pixels times colours, e.g. 10 RGB pixels take 30.
        /// </summary>
        public int GetFootprint() => PixelsCount * ColorsCount;

        public override void UnsubscribeAllEvents()
        {
            IsAddressChanged = null;
            IsReverseChanged = null;
        }

        public void Save(string projectFolderPath)
        {
        }

        public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
        }
    }
}
