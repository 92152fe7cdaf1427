/*
 * Shows the settings for creating an addressing in a property grid. It converts between the grid's
 * one-based, rotation-aware values and the model's zero-based, unrotated ones. The constructor
 * subscribes to three lamp-projection events and reads the selected universe's DMX size, which
 * sets the largest end address; Dispose removes those same handlers. Width and height edits are
 * routed by the projection angle. Choosing a creation option replaces the model's option object
 * and calls DoRefresh, after which both control-list builders pick the address fields that fit the
 * new option. Dimension and rotation events raise property notifications, while manual-set changes
 * trigger a full refresh.
 */
using AlbeDor.Model.Entities.Addressing.CreationParams;
using AlbeDor.Model.LT;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using System.Collections.Generic;
using static AlbeDor.Model.Entities.Addressing.CreationParams.AddressingCreationParams;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    /// <summary>
    /// Generic over the parameter type so subclasses of AddressingCreationParams can reuse the same
    /// grid logic; every property reads and writes through Model rather than keeping its own copy.
    /// </summary>
    public class AddressingCreationVM<T> : TreeVM<T> where T : AddressingCreationParams
    {
        #region Fields

        /// <summary>
        /// Used only in the constructor, to read the DMX size of the currently selected universe.
        /// </summary>
        readonly IAddressingManager _addressingManager;
        #endregion
        public AddressingCreationVM(T model, IAddressingManager addressingManager) : base(model)
        {
            // These handlers must be detached in Dispose: while they stay attached, the projection
            // holds a reference to this view model and keeps calling into it.
            model.LampProjection.DimensionChanged += UpdateDimension;
            model.LampProjection.RotationChanged += UpdateDimension;
            model.LampProjection.ManualSetChanged += OnManualSetChanged;
            _addressingManager = addressingManager;

            // Example: a size of 512 gives MaxDmxAddress 512, and the continuous end address
            // stored in the model becomes 511.
            var dmxSize = _addressingManager.SelectedUniverse.DmxSize;
            int dmxSizeValue = (int)dmxSize;
            MaxDmxAddress = (int)dmxSize;
            // Goes through the EndDmxAddress setter, so it writes only if the model already holds
            // a continuous option, storing the size minus one because the model counts from zero.
            EndDmxAddress = dmxSizeValue;
        }

        /// <summary>
        /// One-based upper limit for the end address, used as the end editor's Maximum and, minus
        /// one, as the default zero-based end of a new continuous option.
        /// </summary>
        private int MaxDmxAddress { get; }
        #region Properties

        /// <summary>
        /// Reads the rotated width. At exactly 90 or 270 degrees the visible width is the unrotated
        /// height, so an edit goes to the model's DimensionY; for example, at 90 degrees typing 40
        /// sets LampProjection.DimensionY to 40. Any other angle writes straight through.
        /// </summary>
        public int DimensionX
        {
            get => Model.LampProjection.RotatedWidth;
            set
            {
                if (Model.LampProjection.Angle == 90 || Model.LampProjection.Angle == 270)
                {
                    SetDimensionY(value);
                    return;
                }

                SetDimensionX(value);
            }
        }

        /// <summary>
        /// Mirror of DimensionX: at 90 or 270 degrees a height edit goes to the model's DimensionX,
        /// otherwise to DimensionY.
        /// </summary>
        public int DimensionY
        {
            get => Model.LampProjection.RotatedHeight;
            set
            {
                if (Model.LampProjection.Angle == 90 || Model.LampProjection.Angle == 270)
                {
                    SetDimensionX(value);
                    return;
                }

                SetDimensionY(value);
            }
        }
        /// <summary>
        /// The width and height editors copy this value into IsEnabled when the list is built.
        /// Toggling it therefore depends on ManualSetChanged and the resulting refresh to re-enable
        /// or lock them.
        /// </summary>
        public bool ManualSet
        {
            get => Model.LampProjection.ManualSet;
            set => SetManualSet(value);
        }
        public OrderTypes AddressingOrderType
        {
            get => Model.OrderType;
            set => Model.OrderType = value;
        }

        /// <summary>
        /// The option type decides the value shown. A max-rows option whose count is int.MaxValue
        /// means optimal rows, any other count means a fixed number of rows per universe, and any
        /// non-max-rows option is treated as continuous.
        /// </summary>
        public CreationParams CreationParamType
        {
            get
            {
                if(Model.CreationOption is MaxRowsAddressingOption maxRowsOption)
                {
                    if (maxRowsOption.MaxRowsCount != int.MaxValue)
                    {
                        return CreationParams.MaxRowsPerUniverse;
                    }
                    else
                    {
                        return CreationParams.OptimalRows;
                    }
                }
                return CreationParams.ContinuousAddressing;
            }
            set
            {
                switch (value)
                {
                    case CreationParams.ContinuousAddressing:
                        // The new continuous range covers the whole universe, zero-based: with 512
                        // channels it stores 0..511, which the grid shows as 1..512.
                        Model.CreationOption = new ContinuousAddressingOption { StartDmxAddress = 0, EndDmxAddress = MaxDmxAddress - 1 };
                        break;
                    case CreationParams.OptimalRows:
                        // int.MaxValue is the marker that the getter reads back as OptimalRows.
                        Model.CreationOption = new MaxRowsAddressingOption { MaxRowsCount = int.MaxValue };
                        break;
                    case CreationParams.MaxRowsPerUniverse:
                        // Starts at one row, the smallest count the setter and editor accept.
                        Model.CreationOption = new MaxRowsAddressingOption { MaxRowsCount = 1 };
                        break;
                }
                // Runs even when the value matches no case and the option is left unchanged. It is
                // needed so the control lists add the start, end or row-count fields for the new
                // option.
                DoRefresh();
            }
        }
        /// <summary>
        /// Shows the zero-based model value plus one. When the option is not continuous, the getter
        /// returns 1 and the setter ignores input.
        /// </summary>
        public int StartDmxAddress
        {
            get
            {
                if(Model.CreationOption is ContinuousAddressingOption continuous)
                {
                    return continuous.StartDmxAddress+1;
                }
                return 1;
            }
            set
            {
                if (Model.CreationOption is ContinuousAddressingOption continuous)
                {
                    // Negative input is dropped; other values are stored minus one, so typing 10
                    // stores 9.
                    if(value < 0) { return; }
                    continuous.StartDmxAddress = value-1;
                }
            }
        }

        /// <summary>
        /// Same one-based mapping as StartDmxAddress. Its upper bound is enforced only by the
        /// editor's Maximum of MaxDmxAddress.
        /// </summary>
        public int EndDmxAddress
        {
            get
            {
                if (Model.CreationOption is ContinuousAddressingOption continuous)
                {
                    return continuous.EndDmxAddress+1;
                }
                return 1;
            }
            set
            {
                if (Model.CreationOption is ContinuousAddressingOption continuous)
                {
                    if (value < 0) { return; }
                    continuous.EndDmxAddress = value-1;
                }
            }
        }

        /// <summary>
        /// Returns int.MaxValue when the option is not max-rows, the same value that marks optimal
        /// rows.
        /// </summary>
        public int MaxRowsCountPerUniverse
        {
            get
            {
                if (Model.CreationOption is MaxRowsAddressingOption maxRows)
                {
                    return maxRows.MaxRowsCount;
                }
                return int.MaxValue;
            }
            set
            {
                if(Model.CreationOption is MaxRowsAddressingOption maxRows)
                {
                    // Zero and negative counts are ignored, so a stored count stays at least 1.
                    if(value <= 0) { return; }
                    maxRows.MaxRowsCount = value;
                }
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Detaches exactly the three handlers attached in the constructor before the base class
        /// disposes.
        /// </summary>
        public override void Dispose()
        {
            Model.LampProjection.DimensionChanged -= UpdateDimension;
            Model.LampProjection.RotationChanged -= UpdateDimension;
            Model.LampProjection.ManualSetChanged -= OnManualSetChanged;
            base.Dispose();
        }
        /// <summary>
        /// Builds the editable list: a projection group whose width and height editors are enabled
        /// only if ManualSet was true at build time, then the order and option combo boxes, then
        /// the fields for the current option.
        /// </summary>
        protected override List<ControlDescription> GetAddingPropertyColl()
        {
            var addPropertyArray = base.GetAddingPropertyColl();
            addPropertyArray.AddRange(new ControlDescription[]
                {
                    new ControlDescription
                    {
                        PropertyName = nameof(ManualSet),
                        DisplayName = Resources.ManualSet,
                        Control = ControlEnum.CheckBox,
                        Category = Resources.RasterProp_Projection
                    },
                    new ControlDescription()
                    {
                        PropertyName = nameof(DimensionX),
                        DisplayName = Resources.Width,
                        Control = ControlEnum.TextEditorWithMask, Category = Resources.RasterProp_Projection,
                        Mask = "g0",
                        MaskType = MaskEnum.Numeric,
                        IsEnabled = ManualSet
                    },
                    new ControlDescription()
                    {
                        PropertyName = nameof(DimensionY),
                        DisplayName = Resources.Height,
                        Control = ControlEnum.TextEditorWithMask,
                        Category = Resources.RasterProp_Projection,
                        Mask = "g0",
                        MaskType = MaskEnum.Numeric,
                        IsEnabled = ManualSet
                    },
                    new ControlDescription()
                    {
                        PropertyName = nameof(AddressingOrderType),
                        DisplayName = Resources.BypassOrder,
                        Control = ControlEnum.ComboBoxEnum,
                        Category = Resources.AddressingOptions,
                        ItemSource = Global.Helper.GetEnumValues<OrderTypes>()
                    },
                    new ControlDescription
                    {
                        PropertyName = nameof(CreationParamType),
                        DisplayName = Resources.Addressing,
                        Control = ControlEnum.ComboBoxEnum,
                        ItemSource = Global.Helper.GetEnumValues<CreationParams>(),
                        Category = Resources.AddressingOptions,
                    },
                });
            // Continuous adds start (minimum 1) and end (maximum MaxDmxAddress) editors;
            // MaxRowsPerUniverse adds a row-count editor; OptimalRows adds nothing more.
            if (CreationParamType == CreationParams.ContinuousAddressing)
            {
                addPropertyArray.Add(new ControlDescription()
                {
                    PropertyName = nameof(StartDmxAddress),
                    DisplayName = Resources.StartDmxAddress,
                    Control = ControlEnum.TextEditorWithMask,
                    Category = Resources.AddressingOptions,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    Minimum = 1
                });
                addPropertyArray.Add(new ControlDescription()
                {
                    PropertyName = nameof(EndDmxAddress),
                    DisplayName = Resources.EndDmxAddress,
                    Control = ControlEnum.TextEditorWithMask,
                    Category = Resources.AddressingOptions,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    Maximum = MaxDmxAddress
                });
            }
            else if (CreationParamType ==  CreationParams.MaxRowsPerUniverse)
            {
                addPropertyArray.Add(new ControlDescription()
                {
                    PropertyName = nameof(MaxRowsCountPerUniverse),
                    DisplayName = Resources.MaxRowsCountPerUniverse,
                    Control = ControlEnum.TextEditorWithMask,
                    Category = Resources.AddressingOptions,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    Minimum = 1
                });
            }
            return addPropertyArray;
        }
        /// <summary>
        /// Builds the view-only list. Manual set, width and height are always disabled here and
        /// grouped under General, and continuous mode shows only the start address, without an end
        /// field.
        /// </summary>
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            var standardPropertyArray = base.GetStandardPropertyColl();
            standardPropertyArray.AddRange(new ControlDescription[]
                {
                    new ControlDescription
                    {
                        PropertyName = nameof(ManualSet),
                        DisplayName = Resources.ManualSet,
                        Control = ControlEnum.CheckBox,
                        Category = Resources.General,
                        IsEnabled = false
                    },
                    new ControlDescription()
                    {
                        PropertyName = nameof(DimensionX),
                        DisplayName = Resources.Width,
                        Control = ControlEnum.TextEditorWithMask,
                        Category = Resources.General,
                        Mask = "g0",
                        MaskType = MaskEnum.Numeric,
                        IsEnabled = false,
                    },
                    new ControlDescription()
                    {
                        PropertyName = nameof(DimensionY),
                        DisplayName = Resources.Height,
                        Control = ControlEnum.TextEditorWithMask,
                        Category = Resources.General,
                        Mask = "g0",
                        MaskType = MaskEnum.Numeric,
                        IsEnabled = false
                    },
                    new ControlDescription(){
                        PropertyName = nameof(AddressingOrderType),
                        DisplayName = Resources.BypassOrder,
                        Control = ControlEnum.ComboBoxEnum,
                        Category = Resources.Entity_Raster,
                        ItemSource = AddressingOrderType},
                    new ControlDescription
                    {
                        PropertyName = nameof(CreationParamType),
                        DisplayName = Resources.Addressing,
                        Control = ControlEnum.ComboBoxEnum,
                        Category = Resources.AddressingOptions,
                        ItemSource = Global.Helper.GetEnumValues<CreationParams>(),
                    }
                });
            if (CreationParamType == CreationParams.ContinuousAddressing)
            {
                standardPropertyArray.Add(new ControlDescription()
                {
                    PropertyName = nameof(StartDmxAddress),
                    DisplayName = Resources.StartDmxAddress,
                    Control = ControlEnum.TextEditorWithMask,
                    Category = Resources.AddressingOptions,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    Minimum = 1
                });
            }
            else if(CreationParamType == CreationParams.MaxRowsPerUniverse)
            {
                standardPropertyArray.Add(new ControlDescription()
                {
                    PropertyName = nameof(MaxRowsCountPerUniverse),
                    DisplayName = Resources.MaxRowsCountPerUniverse,
                    Control = ControlEnum.TextEditorWithMask,
                    Category = Resources.AddressingOptions,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    Minimum = 1
                });

            }
            return standardPropertyArray;
        }
        /// <summary>
        /// A rotation can swap which model dimension each property shows, so both names are
        /// notified together.
        /// </summary>
        private void UpdateDimension(object sender, System.EventArgs e)
        {
            NotifyPropertiesChanged(nameof(DimensionX), nameof(DimensionY));
        }

        /// <summary>
        /// A plain property notification is not enough here, because IsEnabled is copied into the
        /// control descriptions when they are built; only a rebuild unlocks or locks the dimension
        /// editors.
        /// </summary>
        private void OnManualSetChanged(object sender, System.EventArgs e)
        {
            DoRefresh();
        }

        private void SetDimensionX(int dimXNewValue)
        {
            Model.LampProjection.DimensionX = dimXNewValue;
        }

        private void SetDimensionY(int dimYNewValue)
        {
            Model.LampProjection.DimensionY = dimYNewValue;
        }
        private void SetManualSet(bool value)
        {
            Model.LampProjection.ManualSet = value;
        }
        #endregion
    }
}
