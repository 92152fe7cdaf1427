/*
 * Describes one block of consecutive cells on the address map: a start address, a cell count, a
 * reverse flag and the object the block stands for. Changes to StartAddress and IsReverse are
 * announced twice: through plain events for code that tracks the block, and through property
 * notifications for bindings. The Contains overloads test whether a single address, or a range of
 * addresses, touches the block.
 */
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.Controls.AddressMap
{
    public class AddressMapData : Notifier
    {
        private int _startAddress;
        public int StartAddress
        {
            get => _startAddress;
            set
            {
                if (_startAddress != value)
                {
                    int oldVal = _startAddress;
                    _startAddress = value;

                    // The old start address goes out with the event before bindings are notified,
                    // so listeners receive both the old and the new position.
                    StartAddressChanged?.Invoke(oldVal, this);

                    NotifyPropertyChanged(nameof(StartAddress));
                    NotifyPropertyChanged(nameof(Title));
                }
            }
        }

        private bool _isReverse;
        public bool IsReverse
        {
            get => _isReverse;
            set
            {
                if (_isReverse == value)
                {
                    return;
                }
                _isReverse = value;

                IsReverseChanged?.Invoke(this);

                NotifyPropertyChanged(nameof(IsReverse));
            }
        }

        public int CellsCount { get; set; }

        public object Data { get; set; }

        public int Id { get; }

        /// <summary>
        /// Shows the start address 1-based: start 0, 3 cells and id 7 give "1_ 3_7".
        /// </summary>
        public string Title { get => $"{StartAddress + 1}_ {CellsCount}_{Id}"; }

        public event Action<int, AddressMapData> StartAddressChanged;
        public event Action<AddressMapData> IsReverseChanged;

        public AddressMapData(int id)
        {
            Id = id;
        }

        public bool Contains(int address)
        {
            // Inclusive range check: start 10 with 4 cells covers addresses 10 through 13.
            return address >= StartAddress && address <= StartAddress + CellsCount - 1;
        }

        /// <summary>
        /// True when the range of count addresses beginning at address overlaps the block at all:
        /// its start is inside, its end is inside, or it spans the whole block. For a block at
        /// 10..13, address 8 with count 3 ends at 10 and matches; address 5 with count 20 covers
        /// the block and also matches.
        /// </summary>
        public bool Contains(int address, int count)
        {
            int maxStartAddress = StartAddress + CellsCount - 1;
            int maxThisAdr = address + count - 1;

            if ((address >= StartAddress && address <= maxStartAddress) ||
                (maxThisAdr >= StartAddress && maxThisAdr <= maxStartAddress))
            {
                return true;
            }

            return address <= StartAddress && maxThisAdr >= maxStartAddress;
        }

        /// <summary>
        /// Hashing by Id alone stays consistent with Equals, which also requires equal Ids.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }

        public override bool Equals(object obj)
        {
            var item = obj as AddressMapData;

            return item is not null &&
                Id == item.Id &&
                Data == item.Data &&
                StartAddress == item.StartAddress &&
                IsReverse == item.IsReverse &&
                CellsCount == item.CellsCount;
        }
    }
}
