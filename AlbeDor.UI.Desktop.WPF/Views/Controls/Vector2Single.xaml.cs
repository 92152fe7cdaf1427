/*
 * Edits a Vector2 of floats through two child fields, xField and yField, and keeps the bindable
 * EditValue and a private cache _editValue in step. Changes to EditValue reach the fields through
 * OnVector2Changed. The XField and YField setters write a changed component into the cache before
 * assigning EditValue, so the callback sees no difference and does not push the value back.
 * Optional MinValue and MaxValue vectors are split into per-field decimal limits, and Tab
 * alternates focus between the fields after one has been clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Numerics;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class Vector2Single
    {
        public Vector2Single()
        {
            InitializeComponent();

            // The change callback does not run for the registered zero default, so the fields are
            // zeroed here to match EditValue and the cache from the start.
            xField.EditValue = 0;
            yField.EditValue = 0;
        }

        #region EditValue
        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register(nameof(EditValue), typeof(Vector2), typeof(Vector2Single),
                new PropertyMetadata(Vector2.Zero, OnVector2Changed));

        public Vector2 EditValue
        {
            get => (Vector2)GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        private static void OnVector2Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Vector2Single control)
                control.OnEditValueChanged();
        }

        private Vector2 _editValue;
        protected void OnEditValueChanged()
        {
            // Compared as whole vectors. When a field setter has just raised the change, the cache
            // already equals EditValue and the fields are left untouched.
            if (_editValue != EditValue)
            {
                _editValue = EditValue;
                xField.EditValue = _editValue.X;
                yField.EditValue = _editValue.Y;
            }
        }

        #endregion
        #region
        /// <summary>
        /// Both enabled flags default to true and have no change callback.
        /// </summary>
        public static readonly DependencyProperty XFieldEnabledProperty =
            DependencyProperty.Register(nameof(XFieldEnabled), typeof(bool), typeof(Vector2Single),
                new PropertyMetadata(true));

        public bool XFieldEnabled
        {
            get { return (bool)GetValue(XFieldEnabledProperty); }
            set { SetValue(XFieldEnabledProperty, value); }
        }

        public static readonly DependencyProperty YFieldEnabledProperty =
            DependencyProperty.Register(nameof(YFieldEnabled), typeof(bool), typeof(Vector2Single),
               new PropertyMetadata(true));

        public bool YFieldEnabled
        {
            get { return (bool)GetValue(YFieldEnabledProperty); }
            set { SetValue(YFieldEnabledProperty, value); }
        }


        #endregion

        #region MinValue 和 MaxValue 属性
        public static readonly DependencyProperty MinValueProperty =
      DependencyProperty.Register(nameof(MinValue), typeof(Vector2?), typeof(Vector2Single),
   new PropertyMetadata(default(Vector2?), OnMinValueChanged));

        public Vector2? MinValue
        {
            get => (Vector2?)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// A null MinValue clears the lower limit on both fields; otherwise each component becomes
        /// that field's decimal limit, so (-1, 0.5) gives xField -1 and yField 0.5. EditValue
        /// itself is not clamped here. Converting a NaN or infinite component to decimal throws
        /// OverflowException.
        /// </summary>
        private static void OnMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Vector2Single control)
            {
                if(!control.MinValue.HasValue)
                {
                    control.xField.MinValue = null;
                    control.yField.MinValue = null;
                }
                else
                {
                    control.xField.MinValue = (decimal)control.MinValue.Value.X;
                    control.yField.MinValue = (decimal)control.MinValue.Value.Y;
                }
            }
        }

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(Vector2?), typeof(Vector2Single),
                new PropertyMetadata(default(Vector2?), OnMaxValueChanged));

        public Vector2? MaxValue
        {
            get => (Vector2?)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// Mirrors OnMinValueChanged for upper limits, with null clearing both fields' maximum.
        /// </summary>
        private static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Vector2Single control)
            {
                if (!control.MaxValue.HasValue)
                {
                    control.xField.MaxValue = null;
                    control.yField.MaxValue = null;
                }
                else
                {
                    control.xField.MaxValue = (decimal)control.MaxValue.Value.X;
                    control.yField.MaxValue = (decimal)control.MaxValue.Value.Y;
                }
            }
        }
        #endregion

        public float XField
        {
            set
            {
                // Differences of 1e-6 or less are ignored. With X at 1, a value of 1.0000005
                // leaves the cache and EditValue unchanged, while 1.01 stores (1.01, Y) and
                // assigns EditValue.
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

        private Vector3ControlFocus _currentFocus;
        private void FieldPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender.Equals(xField))
                _currentFocus = Vector3ControlFocus.X;
            else if (sender.Equals(yField))
                _currentFocus = Vector3ControlFocus.Y;
        }

        /// <summary>
        /// Tab moves focus to the other field and records that field; when _currentFocus is neither
        /// X nor Y, the key is left unhandled.
        /// </summary>
        private void RootKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                switch (_currentFocus)
                {
                    case Vector3ControlFocus.X:
                        yField.Focus();
                        _currentFocus = Vector3ControlFocus.Y;
                        break;
                    case Vector3ControlFocus.Y:
                        xField.Focus();
                        _currentFocus = Vector3ControlFocus.X;
                        break;
                    default:
                        return;
                }
                e.Handled = true;
            }
        }
    }
}
