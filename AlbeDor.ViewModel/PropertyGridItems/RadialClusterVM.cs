/*
 * Connects a radial cluster model to a property grid, covering its two semi-axes, its start and
 * sweep angles, and its instance count. Getters read the model and round to two decimals. Setters
 * drop out-of-range input, then write through the model's combined setters between OpenContainer
 * and CloseContainer calls on the history builder. The constructor subscribes to five model
 * events, and each handler raises a property-changed notification for the matching property.
 * Dispose must run to remove those same five subscriptions before base disposal. Two overridden
 * builders list the grid rows, their masks and ranges, and whether each row is editable.
 */
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    public class RadialClusterVM<T> : SceneObjectVM<T> where T : LCRadialCluster
    {
        /// <summary>
        /// Bounds the setters check. A value outside them is discarded silently, with no
        /// notification and no history entry.
        /// </summary>
        private const int MaxAxesValue = 999999999;
        private const int MinAxesValue = 0;
        private const int MinAngleValue = 0;
        private const int MaxAngleValue = 360;
        IRoomManager _roomManager;
        /// <summary>
        /// Subscribes to the model's change events here, so edits made anywhere on the model reach
        /// the grid. Dispose removes these subscriptions.
        /// </summary>
        public RadialClusterVM(T model, SceneManager sceneManager, IRoomManager roomManager, IColorsMap colorsMap, IInteractionService interactionService) : base(model, sceneManager: sceneManager, roomManager, colorsMap, interactionService)
        {
            _roomManager = roomManager;
            model.SemiAxis1Changed += Model_BigSemiAxisChanged;
            model.SemiAxis2Changed += Model_SmallSemiAxisChanged;
            model.StartAngleChanged += Model_StartAngleChanged;
            model.SweepAngleChanged += Model_SweepAngleChanged;
            model.DimensionsChanged += Model_DimensionsChanged;
        }

        public double BigSemiaxis
        {
            // Reports the first semi-axis rounded to two decimals, for example 3.14159 shows as
            // 3.14.
            get
            {
                return Math.Round(Model.SemiAxis1, 2);
            }
            set
            {
                // The range is 0 to MaxAxesValue inclusive, so zero is accepted.
                if (value < MinAxesValue || value > MaxAxesValue)
                    return;
                HistoryCommandBuilder.Current.OpenContainer();
                // The model sets both axes together, so the other axis is passed in from the
                // SmallSemiaxis getter, which returns its rounded value. A stored small axis of
                // 1.234 is therefore written back as 1.23.
                Model.SetSemiAxes(value, this.SmallSemiaxis);
                HistoryCommandBuilder.Current.CloseContainer();
            }
        }

        public double SmallSemiaxis
        {
            get
            {
                return Math.Round(Model.SemiAxis2, 2);
            }
            set
            {
                // Uses the same inclusive range check as BigSemiaxis.
                if (value < MinAxesValue || value > MaxAxesValue)
                    return;
                HistoryCommandBuilder.Current.OpenContainer();
                // Passes the rounded big axis alongside the new value, mirroring the BigSemiaxis
                // setter.
                Model.SetSemiAxes(this.BigSemiaxis, value);
                HistoryCommandBuilder.Current.CloseContainer();
            }
        }

        public float StartAngle
        {
            get
            {
                return (float)Math.Round(Model.StartAngle, 2);
            }
            set
            {
                // Accepts angles from 0 to 360 inclusive. Any other value is ignored and no
                // container is opened.
                if (value < MinAngleValue || value > MaxAngleValue)
                    return;
                // The try/finally closes the container under the change-angle label even when the
                // model call throws.
                try
                {
                    HistoryCommandBuilder.Current.OpenContainer();
                    // Start and sweep are set as a pair, so the current sweep angle is passed
                    // through unchanged, after rounding by its getter.
                    Model.SetStartAndSweepAngles(value, this.SweepAngle);
                }
                finally
                {
                    HistoryCommandBuilder.Current.CloseContainer(Resources.Cmd_ChangeAngle);
                }
            }
        }

        public float SweepAngle
        {
            get
            {
                return (float)Math.Round(Model.SweepAngle, 2);
            }
            set
            {
                // Uses the same 0 to 360 check and the same try/finally pairing as StartAngle.
                if (value < MinAngleValue || value > MaxAngleValue)
                    return;
                try
                {
                    HistoryCommandBuilder.Current.OpenContainer();
                    // Keeps the start angle as its rounded getter value while the sweep angle
                    // changes.
                    Model.SetStartAndSweepAngles(this.StartAngle, value);
                }
                finally
                {
                    HistoryCommandBuilder.Current.CloseContainer(Resources.Cmd_ChangeAngle);
                }
            }
        }


        public int InstanceCount
        {
            // The count is stored in the X component of the model's dimensions.
            get
            {
                return Model.Dimensions.X;
            }
            set
            {
                // Rejects zero, negative values and values above the cluster maximum, which
                // matches the grid row's minimum of 1.
                if (value <= 0 || value > LCBaseCluster.MaxCountOfInstance)
                    return;
                // Writes zero for the other two components. The call is not wrapped in a history
                // container in this setter.
                Model.SetDimensions(new Vector3(value, 0, 0));
            }
        }


        /// <summary>
        /// Unsubscribes exactly the five handlers added in the constructor, then lets the base
        /// release its own resources.
        /// </summary>
        public override void Dispose()
        {
            Model.SemiAxis1Changed -= Model_BigSemiAxisChanged;
            Model.SemiAxis2Changed -= Model_SmallSemiAxisChanged;
            Model.StartAngleChanged -= Model_StartAngleChanged;
            Model.SweepAngleChanged -= Model_SweepAngleChanged;
            Model.DimensionsChanged -= Model_DimensionsChanged;
            base.Dispose();
        }

        /// <summary>
        /// Position and orientation are shown under General with IsEnabled false, so they are
        /// display-only here.
        /// </summary>
        protected override List<ControlDescription> GetAttachPropertyColl()
        {
            List<ControlDescription> levelPropertyColl = new List<ControlDescription>();
            levelPropertyColl.AddRange(new ControlDescription[]
            {
                new ControlDescription()
                {
                    PropertyName = nameof(Position),
                    DisplayName = Resources.Position,
                    Control = ControlEnum.Vector3Single,
                    IsEnabled = false,
                    Category = Resources.General
                },
                new ControlDescription()
                {
                    PropertyName = nameof(Orientation),
                    DisplayName = Resources.Orientation,
                    Control = ControlEnum.Vector3Degree,
                    IsEnabled = false,
                    Category = Resources.General
                },
            });
            return levelPropertyColl;
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            // Editing is allowed only in the scene room and only while the cluster is visible
            // and unlocked; this is evaluated when the list is built, not on each edit.
            bool isEditable = RoomManager.CurrentRoomType == AlbeDor.Model.Rooms.Rooms.Scene && Model.IsVisible && !Model.IsLocked;
            // Starts from the base list, then appends the pivot row and the cluster rows in
            // display order.
            List<ControlDescription> baseClusterPropertyColl = base.GetStandardPropertyColl();
            baseClusterPropertyColl.AddRange(new ControlDescription[]
            {
                    PivotControlDescription,
                    new ControlDescription()
                    {
                        PropertyName = nameof(BigSemiaxis),
                        DisplayName = Resources.BigSemiaxis,
                        Control = ControlEnum.TextEditorWithMask,
                        MaskType = MaskEnum.Numeric,
                        Mask = "g2",
                        Category = Resources.General,
                        IsEnabled = isEditable,
                    },
                    new ControlDescription()
                    {
                        PropertyName = nameof(SmallSemiaxis),
                        DisplayName = Resources.SmallSemiaxis,
                        Control = ControlEnum.TextEditorWithMask,
                        MaskType = MaskEnum.Numeric,
                        Mask = "g2",
                        Category = Resources.General,
                        IsEnabled = isEditable,
                    },
                    new ControlDescription()
                    {
                        PropertyName = nameof(StartAngle),
                        DisplayName = Resources.StartAngle,
                        Control = ControlEnum.TextEditorWithMask,
                        Mask = "g2",
                        MaskType = MaskEnum.Numeric,
                        Minimum = MinAngleValue,
                        Maximum = MaxAngleValue,
                        Category = Resources.General,
                        IsEnabled = isEditable,
                    },
                    new ControlDescription()
                    {
                        PropertyName = nameof(SweepAngle),
                        DisplayName = Resources.SweepAngle,
                        Control = ControlEnum.TextEditorWithMask,
                        Mask = "g2",
                        Minimum = MinAngleValue,
                        Maximum = MaxAngleValue,
                        Category = Resources.General,
                        IsEnabled = isEditable
                    },
                    new ControlDescription()
                    {
                        PropertyName = nameof(InstanceCount),
                        DisplayName = Resources.Count,
                        Control = ControlEnum.TextEditorWithMask,
                        Mask = "g0",
                        Minimum = 1,
                        Maximum = LCBaseCluster.MaxCountOfInstance,
                        Category = Resources.General,
                        IsEnabled = isEditable
                    }
            });

            return baseClusterPropertyColl;
        }

        #region Event handlers
        /// <summary>
        /// Besides refreshing the count, a dimension change triggers CalculateLamps so the lamps
        /// follow the new instance count.
        /// </summary>
        private void Model_DimensionsChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(InstanceCount));
            CalculateLamps();
        }
        /// <summary>
        /// Each handler re-reads its property through the rounding getter above.
        /// </summary>
        private void Model_SweepAngleChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(SweepAngle));
        private void Model_StartAngleChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(StartAngle));
        private void Model_SmallSemiAxisChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(SmallSemiaxis));
        private void Model_BigSemiAxisChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(BigSemiaxis));
        #endregion
    }
}
