/*
 * Edits an IntPoint through two integer fields, xField and yField. A new EditValue is copied into
 * the fields by OnEditValueChanged. The XField and YField setters build a new point and write it
 * back to EditValue, and the cached _editValue stops that round trip from rewriting the fields.
 * MinValue and MaxValue are forwarded per axis to the fields' limits. Tab swaps focus between the
 * two fields based on which one was last clicked.
 */
using AlbeDor.Model.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class IntPointControl : UserControl
    {
        /// <summary>
        /// Defaults to IntPoint.Zero. The callback fires only on real changes, so the constructor
        /// sets both fields to 0 itself.
        /// </summary>
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(IntPoint), typeof(IntPointControl),
          new PropertyMetadata(IntPoint.Zero, OnPointChanged));
        public IntPoint EditValue { get => (IntPoint)GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        static void OnPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntPointControl control = d as IntPointControl;
            if (control != null)
            {
                control.OnEditValueChanged();
            }
        }
        /// <summary>
        /// When a change starts in XField, the cache already equals EditValue and the fields are
        /// not rewritten. For example, XField = 5 from (0,0) sets _editValue to (5,0), then
        /// EditValue, then this check sees equality and stops.
        /// </summary>
        protected void OnEditValueChanged()
        {
            if (_editValue != this.EditValue)
            {
                _editValue = this.EditValue;
                xField.EditValue = _editValue.X;
                yField.EditValue = _editValue.Y;
            }
        }


        /// <summary>
        /// The default (0,0) never triggers the callback, so the fields keep their own minimums
        /// until MinValue is assigned. A null value clears both field minimums.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(IntPoint?), typeof(IntPointControl),
         new PropertyMetadata(new IntPoint(0, 0), OnMinValueChanged));
        public IntPoint? MinValue { get => (IntPoint?)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        static void OnMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntPointControl control = d as IntPointControl;
            if (control != null)
            {
                if (control.MinValue.HasValue)
                {
                    control.xField.MinValue = control.MinValue.Value.X;
                    control.yField.MinValue = control.MinValue.Value.Y;
                }
                else
                {
                    control.xField.MinValue = null;
                    control.yField.MinValue = null;
                }
            }
        }

        /// <summary>
        /// Defaults to null, so no upper bound reaches the fields until a value is set. Resetting
        /// to null removes both bounds.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(IntPoint?), typeof(IntPointControl),
        new PropertyMetadata(null, OnMaxValueChanged));
        public IntPoint? MaxValue { get => (IntPoint?)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
        static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntPointControl control = d as IntPointControl;
            if (control != null)
            {
                if (control.MaxValue.HasValue)
                {
                    control.xField.MaxValue = control.MaxValue.Value.X;
                    control.yField.MaxValue = control.MaxValue.Value.Y;
                }
                else
                {
                    control.xField.MaxValue = null;
                    control.yField.MaxValue = null;
                }
            }
        }

        public IntPointControl()
        {
            InitializeComponent();
            xField.EditValue = 0;
            yField.EditValue = 0;
        }

        /// <summary>
        /// Changed only by a mouse-up on a field and by Tab handling. Until then it keeps the
        /// enum's default value.
        /// </summary>
        private Vector3ControlFocus _currentFocus;

        /// <summary>
        /// Releases on anything other than the two fields leave the recorded focus unchanged.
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
        }

        /// <summary>
        /// Tab alternates X to Y to X, and marking the event handled stops normal tab navigation.
        /// Any other focus value returns unhandled, so Tab moves on as usual.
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

        /// <summary>
        /// The point last pushed into or taken from the fields, compared in OnEditValueChanged to
        /// skip redundant field updates.
        /// </summary>
        private IntPoint _editValue;
        /// <summary>
        /// Write-only. A different X builds a new point that keeps the current Y and assigns it to
        /// EditValue; an equal X is ignored.
        /// </summary>
        public int XField
        {
            set
            {
                if(_editValue.X!=value)
                {
                    _editValue = new IntPoint(value, _editValue.Y);
                    EditValue = _editValue;
                }
            }
        }

        /// <summary>
        /// Mirrors XField for the Y axis, keeping the current X.
        /// </summary>
        public int YField
        {
            set
            {
                if (_editValue.Y != value)
                {
                    _editValue = new IntPoint(_editValue.X, value);
                    EditValue = _editValue;
                }
            }
        }

    }
}
