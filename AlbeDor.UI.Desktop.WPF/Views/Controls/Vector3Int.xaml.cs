/*
 * Edits a System.Numerics.Vector3 through three integer boxes, xField, yField and zField, and
 * keeps the EditValue dependency property and the boxes in step in both directions. A new
 * EditValue goes through OnVector3Changed and OnEditValueChanged out to the boxes. The write-only
 * XField, YField and ZField setters change one component of the cached _editValue and push the
 * whole vector back into EditValue. A separate focus tracker lets Tab and Shift+Tab move among the
 * three boxes.
 */
using System;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// Vector3Int.xaml 的交互逻辑
    /// </summary>
    public partial class Vector3Int : UserControl
    {
        #region 依赖属性
        /// <summary>
        /// The default is the zero vector, and WPF runs OnVector3Changed only when the value
        /// actually changes, so this callback does not fill the boxes at startup.
        /// </summary>
        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register("EditValue",
                                        typeof(System.Numerics.Vector3),
                                        typeof(Vector3Int),
                                        new PropertyMetadata(new Vector3( 0.0f ),
                                        new PropertyChangedCallback(OnVector3Changed)));

        /// <summary>
        /// The last vector this control accepted from or pushed to EditValue. Because Vector3 is a
        /// struct, this is a separate copy whose components can be changed one at a time before
        /// EditValue is reassigned.
        /// </summary>
        private System.Numerics.Vector3 _editValue;

        public System.Numerics.Vector3 EditValue
        {
            get => (System.Numerics.Vector3)GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        private static void OnVector3Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Vector3Int control)
            {
                control.OnEditValueChanged();
            }
        }

        protected void OnEditValueChanged()
        {
            // When a component setter has already updated _editValue and then assigned EditValue,
            // the two are equal here, so a change that started in a box is not written back to the
            // boxes.
            if (_editValue == EditValue)
            {
                return;
            }

            _editValue = EditValue;                     // 为了能区分到底是谁触发的
            xField.EditValue = _editValue.X;
            yField.EditValue = _editValue.Y;  
            zField.EditValue = _editValue.Z;
        }

        /// <summary>
        /// The box that last got a click or a Tab move. It stays None until the first click, and
        /// RootKeyDown ignores Tab while it is None.
        /// </summary>
        private Vector3ControlFocus _currentFocus;
        #endregion

        public Vector3Int()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is the zero vector, and the callback runs only on a change, so the boxes
        /// keep their own minimum until a different MinValue is set.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue",
                                        typeof(Vector3?),
                                        typeof(Vector3Int),
                                        new PropertyMetadata(new Vector3(0.0f),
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
            // A null MinValue clears the minimum on every box. Otherwise each component is cast to
            // decimal, which throws OverflowException for NaN, infinity or out-of-range values.
            if (d is Vector3Int control)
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

        public int XField
        {
            set
            {
                // The float component is compared with the int argument, so any different integer
                // counts as a change. For example, a stored X of 2.5 and an incoming 2 differ by
                // 0.5, so X becomes 2 and the whole vector is reassigned to EditValue.
                if (Math.Abs(_editValue.X - value) > 0.0f)
                {
                    _editValue.X = value;
                    EditValue = _editValue;
                }
            }
        }

        public int YField
        {
            set
            {
                if (Math.Abs(_editValue.Y - value) > 0.0f)
                {
                    _editValue.Y = value;
                    EditValue = _editValue;
                }
            }
        }

        public int ZField
        {
            set
            {
                if (Math.Abs(_editValue.Z - value) > 0.0f)
                {
                    _editValue.Z = value;
                    EditValue = _editValue;
                }
            }
        }

        /// <summary>
        /// Records which box was clicked so that RootKeyDown knows where Tab starts from.
        /// </summary>
        private void FieldPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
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

            // Plain Tab moves X to Y, Y to Z and Z to X, and Shift+Tab moves the other way. The
            // modifier test is an exact match, so Shift together with another modifier counts as
            // plain Tab.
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
                default:
                    return;
            }

            // Marking the event handled stops WPF's own Tab navigation from moving focus a second
            // time.
            e.Handled = true;
        }
    }

    /// <summary>
    /// Names the box that holds focus in Vector3Int and Vector3Single, with None meaning no box has
    /// been clicked yet.
    /// </summary>
    public enum Vector3ControlFocus
    {
        None,
        X,
        Y,
        Z
    }
}
