using System;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Enums;

namespace AlbeDor.Model.Entities.Addressing.CreationParams
{
    /// <summary>
    /// What automatic addressing works from: the projection of the lamps to address onto a raster
    /// (LampProjection), the order the raster is walked in, and how the lamps are spread over
    /// universes (CreationOption).
    /// </summary>
    public class AddressingCreationParams : LCObject
    {
        /// <summary>
        /// The order lamps get their addresses in. Spatial takes them in the order of their
        /// projections; LeftToRight takes the raster row by row from the top, each row from the
        /// left; Snake does the same but runs every second row from the right.
        /// </summary>
        public enum OrderTypes
        {
            Spatial,
            LeftToRight,
            Snake
        }

        /// <summary>
        /// The choices the property grid offers for CreationOption.
        /// </summary>
        public enum CreationParams
        {
            ContinuousAddressing,
            OptimalRows,
            MaxRowsPerUniverse
        }

        public event Action<OrderTypes> OrderTypeChanged;

        private OrderTypes _orderType = OrderTypes.Spatial;

        /// <summary>
        /// A new projection starts empty and is filled by the projection tools.
        /// </summary>
        public Raster LampProjection { get; } = new Raster();

        public OrderTypes OrderType
        {
            get => _orderType;
            set
            {
                if (_orderType == value) return;
                _orderType = value;
                OrderTypeChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// By default the lamps follow one another from address 0 to the end of a 512-channel
        /// universe.
        /// </summary>
        public BaseOption CreationOption { get; set; } = new ContinuousAddressingOption
        {
            StartDmxAddress = 0,
            EndDmxAddress = (int)DmxSizeTypes.Dmx512 - 1
        };
    }
}
