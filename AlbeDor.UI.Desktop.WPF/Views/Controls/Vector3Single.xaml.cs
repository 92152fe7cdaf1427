/*
 * Edits a System.Numerics.Vector3 through three float boxes, xField, yField and zField, and
 * synchronizes them with the EditValue dependency property. An external write to EditValue flows
 * through OnVector3Changed and OnEditValueChanged into the boxes. The write-only XField, YField
 * and ZField setters change one component of the cached _editValue and reassign the whole vector.
 * MinValue and MaxValue are passed on, component by component, as decimal bounds on the matching
 * boxes. Per-box enable flags and Tab cycling between the boxes complete the control.
 */
using System;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// Vector3Single.xaml 的交互逻辑
    /// </summary>
    public partial class Vector3Single : UserControl
    {
        #region 依赖属性
        /// <summary>
        /// The default is the zero vector, so setting EditValue to zero first does not raise
        /// OnVector3Changed. This is why the constructor clears the boxes itself.
        /// </summary>
        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register("EditValue",
                                        typeof(System.Numerics.Vector3),
                                        typeof(Vector3Single),
                                        new PropertyMetadata(new Vector3( 0.0f ),
                                        new PropertyChangedCallback(OnVector3Changed)));

        /// <summary>
        /// A private copy of the vector last seen or produced. When a component setter has already
        /// changed it, OnEditValueChanged can tell that the change came from a box and not from
        /// outside.
        /// </summary>
        private System.Numerics.Vector3 _editValue;

        public System.Numerics.Vector3 EditValue
        {
            get => (System.Numerics.Vector3)GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        private static void OnVector3Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Vector3Single control)
            {
                control.OnEditValueChanged();
            }
        }

        protected void OnEditValueChanged()
        {
            // Vector3 equality compares every component exactly. A vector that was just rebuilt by
            // a component setter therefore matches, and nothing is written back to the boxes.
            if (_editValue != EditValue)
            {
                _editValue = EditValue;
                xField.EditValue = _editValue.X;
                yField.EditValue = _editValue.Y;
                zField.EditValue = _editValue.Z;
            }
        }


        #endregion

        public Vector3Single()
        {
            InitializeComponent();
            // Puts every box at zero to match the default EditValue, which WPF does not report
            // through the change callback.
            xField.EditValue = 0.0f;
            yField.EditValue = 0.0f;
            zField.EditValue = 0.0f;
        }

        /// <summary>
        /// The enable flags default to true and have no change callback, so nothing in this class
        /// reacts to them.
        /// </summary>
        public static readonly DependencyProperty XFieldEnabledProperty =
            DependencyProperty.Register("XFieldEnabled",
                                        typeof(bool),
                                        typeof(Vector3Single),
                                        new PropertyMetadata(true));

        public bool XFieldEnabled
        {
            get => (bool)GetValue(XFieldEnabledProperty);
            set => SetValue(XFieldEnabledProperty, value);
        }

        public static readonly DependencyProperty YFieldEnabledProperty =
            DependencyProperty.Register("YFieldEnabled",
                                        typeof(bool),
                                        typeof(Vector3Single),
                                        new PropertyMetadata(true));

        public bool YFieldEnabled
        {
            get => (bool)GetValue(YFieldEnabledProperty);
            set => SetValue(YFieldEnabledProperty, value);
        }

        public static readonly DependencyProperty ZFieldEnabledProperty =
            DependencyProperty.Register("ZFieldEnabled",
                                        typeof(bool),
                                        typeof(Vector3Single),
                                        new PropertyMetadata(true));

        public bool ZFieldEnabled
        {
            get => (bool)GetValue(ZFieldEnabledProperty);
            set => SetValue(ZFieldEnabledProperty, value);
        }

        /// <summary>
        /// The default is null, which means no lower bound. OnMinValueChanged runs only after a
        /// value other than null is set, or when the value is later cleared back to null.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue",
                                        typeof(Vector3?),
                                        typeof(Vector3Single),
                                        new PropertyMetadata(null,
                                        new PropertyChangedCallback(OnMinValueChanged)));

        public Vector3? MinValue
        {
            get => (Vector3?)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// 范围投影
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null MinValue removes the minimum from all three boxes. Otherwise each component
            // becomes a decimal bound, and that cast throws OverflowException for NaN, infinity or
            // out-of-range floats.
            if (d is Vector3Single control)
            {
                if (!control.MinValue.HasValue)
                {
                    control.xField.MinValue = null;
                    control.yField.MinValue = null;
                    control.zField.MinValue = null;
                }
                else{
                    control.xField.MinValue = (decimal)control.MinValue.Value.X;
                    control.yField.MinValue = (decimal)control.MinValue.Value.Y;
                    control.zField.MinValue = (decimal)control.MinValue.Value.Z;
                }
            }
        }

        /// <summary>
        /// This mirrors MinValue. A null value means no upper bound on any box, and the default is
        /// null.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue",
                                        typeof(Vector3?),
                                        typeof(Vector3Single),
                                        new PropertyMetadata(null,
                                        new PropertyChangedCallback(OnMaxValueChanged)));

        public Vector3? MaxValue
        {
            get => (Vector3?)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// 范围投影
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This follows the same rule as OnMinValueChanged: null clears every box's maximum,
            // and otherwise each float component is cast to decimal and set on its matching box.
            if (d is Vector3Single control)
            {
                if (!control.MaxValue.HasValue)
                {
                    control.xField.MaxValue = null;
                    control.yField.MaxValue = null;
                    control.zField.MaxValue = null;
                }
                else{
                    control.xField.MaxValue = (decimal)control.MaxValue.Value.X;
                    control.yField.MaxValue = (decimal)control.MaxValue.Value.Y;
                    control.zField.MaxValue = (decimal)control.MaxValue.Value.Z;
                }
            }
        }

        public float XField
        {
            set
            {
                // Changes smaller than 0.000001 are ignored. For example, with X at 1.0, an
                // incoming 1.0000005 differs by 0.0000005 and is dropped, while 1.01 replaces X
                // and reassigns EditValue.
                if (Math.Abs(_editValue.X - value) > 0.000001f)
                {
                    _editValue.X = value;
                    EditValue = _editValue;
                }
            }
        }

        public float YField
        {
            set
            {
                if (Math.Abs(_editValue.Y - value) > 0.000001f)
                {
                    _editValue.Y = value;
                    EditValue = _editValue;
                }
            }
        }

        public float ZField
        {
            set
            {
                if (Math.Abs(_editValue.Z - value) > 0.000001f)
                {
                    _editValue.Z = value;
                    EditValue = _editValue;
                }
            }
        }

        /// <summary>
        /// The box that last got a click or a Tab move. It starts as None, and until it changes
        /// RootKeyDown lets Tab through untouched.
        /// </summary>
        private Vector3ControlFocus _currentFocus;

        private void FieldPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only clicks on the three boxes change the tracked focus. A click from any other
            // sender leaves the previous value in place.
            if (sender.Equals(xField))
            {
                _currentFocus = Vector3ControlFocus.X;
            }
            else if (sender.Equals(yField))
            {
                _currentFocus = Vector3ControlFocus.Y;
            }
            else if (sender.Equals(zField))
            {
                _currentFocus = Vector3ControlFocus.Z;
            }
        }

        private void RootKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != System.Windows.Input.Key.Tab)
            {
                return;
            }

            // Plain Tab steps X, then Y, then Z, then back to X, and Shift+Tab steps in reverse.
            // The exact comparison with Shift means, for example, that Ctrl+Shift+Tab goes
            // forward.
            switch (_currentFocus)
            {
                case Vector3ControlFocus.X:
                    {
                        if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Shift)
                        {
                            zField.Focus();
                            _currentFocus = Vector3ControlFocus.Z;
                        }
                        else
                        {
                            yField.Focus();
                            _currentFocus = Vector3ControlFocus.Y;
                        }
                        break;
                    }
                case Vector3ControlFocus.Y:
                    {
                        if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Shift)
                        {
                            xField.Focus();
                            _currentFocus = Vector3ControlFocus.X;
                        }
                        else
                        {
                            zField.Focus();
                            _currentFocus = Vector3ControlFocus.Z;
                        }
                        break;
                    }
                case Vector3ControlFocus.Z:
                    {
                        if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Shift)
                        {
                            yField.Focus();
                            _currentFocus = Vector3ControlFocus.Y;
                        }
                        else
                        {
                            xField.Focus();
                            _currentFocus = Vector3ControlFocus.X;
                            return;
                        }
                        break;
                    }
                // With no tracked box, the key event is left for normal WPF focus navigation.
                default:
                    return;
            }

            // Marking the event handled keeps WPF from moving focus again after the manual Focus
            // call.
            e.Handled = true;
        }
    }
}
