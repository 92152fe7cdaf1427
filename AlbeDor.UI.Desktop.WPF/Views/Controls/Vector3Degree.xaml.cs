/*
 * Edits a Vector3 through three float fields, xField, yField and zField, and syncs them with the
 * bindable EditValue through the cached _editValue. Property changes are copied into all three
 * fields only when they differ from the cache. The XField, YField and ZField setters update the
 * cache before assigning EditValue, so the callback does not echo the value back. Tab and
 * Shift+Tab cycle focus through X, Y and Z in either direction, starting from the last clicked
 * field.
 */
using System;
using System.Numerics;
using System.Windows;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class Vector3Degree
    {
        public Vector3Degree()
        {
            InitializeComponent();
            // Zeroed here because the change callback does not fire for the zero default, so the
            // fields and the cache start out equal.
            xField.EditValue = 0;
            yField.EditValue = 0;
            zField.EditValue = 0;
        }

        #region EditValue
        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register(nameof(EditValue), typeof(Vector3), typeof(Vector3Degree),
                new PropertyMetadata(Vector3.Zero, OnVector3Changed));

        public Vector3 EditValue
        {
            get => (Vector3)GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        private static void OnVector3Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Vector3Degree control)
                control.OnEditValueChanged();
        }

        private Vector3 _editValue;
        protected void OnEditValueChanged()
        {
            // Only a real change is forwarded; an equal vector, such as one just raised by a field
            // setter, writes nothing to the fields.
            if (_editValue != EditValue)
            {
                _editValue = EditValue;
                xField.EditValue = _editValue.X;
                yField.EditValue = _editValue.Y;
                zField.EditValue = _editValue.Z;
            }
        }
        #endregion

        public float XField
        {
            set
            {
                // Each component uses the same 1e-6 tolerance. X moving from 0 to 0.0000005 is
                // ignored, while 10 to 12 stores (12, Y, Z) and assigns EditValue.
                if (Math.Abs(_editValue.X - value) > 1e-6f)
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
                if (Math.Abs(_editValue.Y - value) > 1e-6f)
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
                if (Math.Abs(_editValue.Z - value) > 1e-6f)
                {
                    _editValue.Z = value;
                    EditValue = _editValue;
                }
            }
        }

        private Vector3ControlFocus _currentFocus;
        /// <summary>
        /// Records which field was clicked so RootKeyDown knows where Tab starts; clicks on other
        /// senders keep the previous value.
        /// </summary>
        private void FieldPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender.Equals(xField))
                _currentFocus = Vector3ControlFocus.X;
            else if (sender.Equals(yField))
                _currentFocus = Vector3ControlFocus.Y;
            else if (sender.Equals(zField))
                _currentFocus = Vector3ControlFocus.Z;
        }

        private void RootKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                // Forward order is X to Y to Z and back to X; Shift reverses it, so Shift+Tab from
                // Y goes to X. Modifiers must equal Shift exactly, so Ctrl+Shift+Tab moves
                // forward. When _currentFocus matches none of the cases, the key is left
                // unhandled.
                switch (_currentFocus)
                {
                    case Vector3ControlFocus.X:
                        if(e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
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
                    case Vector3ControlFocus.Y:
                        if(e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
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
                    case Vector3ControlFocus.Z:
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                        {
                            yField.Focus();
                            _currentFocus = Vector3ControlFocus.Y;
                        }
                        else
                        {
                            xField.Focus();
                            _currentFocus = Vector3ControlFocus.X;
                            // Tab is marked handled before returning after wrapping from Z to X, so
                            // the default focus move does not run after this.
                            e.Handled = true;
                            return;
                        }
                        break;
                    default:
                        return;
                }
                e.Handled = true;
            }
        }
    }
}
