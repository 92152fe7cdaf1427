/*
 * Edits a Vector2 as two integer fields and keeps the bindable EditValue, the private cache
 * _editValue and the xField and yField child editors in step. Outside changes to EditValue reach
 * the fields through OnVector2Changed. Field changes come back through the XField and YField
 * setters, which update the cache first, so the resulting property callback does not write the
 * fields again. Tab moves focus between the two fields once one of them has been clicked.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System;
using System.Numerics;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class Vector2Int
    {
        public Vector2Int()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds the last value pushed to or received from the fields; comparing against it stops
        /// the change callback from looping.
        /// </summary>
        private Vector2 _editValue;

        #region 依赖属性

        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register(nameof(EditValue), typeof(Vector2), typeof(Vector2Int),
                new PropertyMetadata(Vector2.Zero, OnVector2Changed));

        public Vector2 EditValue
        {
            get => (Vector2)GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        private static void OnVector2Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Vector2Int control)
                control.OnEditValueChanged();
        }

        protected void OnEditValueChanged()
        {
            if (_editValue != EditValue)
            {
                _editValue = EditValue;
                xField.EditValue = _editValue.X;
                yField.EditValue = _editValue.Y;
            }
        }


        #endregion

        public int XField
        {
            set
            {
                // Any nonzero difference counts. With X at 2, setting 3 updates the cache to (3,
                // Y) and assigns EditValue, whose callback then finds the cache equal and leaves
                // the fields alone.
                if (Math.Abs(_editValue.X - value) > 0f)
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
                if (Math.Abs(_editValue.Y - value) > 0f)
                {
                    _editValue.Y = value;
                    EditValue = _editValue;
                }
            }
        }

        private Vector3ControlFocus _currentFocus;
        /// <summary>
        /// Tab cycling starts from whichever field was last clicked; before any click Tab is not
        /// intercepted.
        /// </summary>
        private void FieldPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender.Equals(xField))
                _currentFocus = Vector3ControlFocus.X;
            else if (sender.Equals(yField))
                _currentFocus = Vector3ControlFocus.Y;
        }

        /// <summary>
        /// Tab sends focus to the other field and is marked handled; other keys pass through, as
        /// does Tab when _currentFocus is neither X nor Y.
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
