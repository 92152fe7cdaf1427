/*
 * Wraps a drawing surface named Canvas and hands it every value and input this control receives.
 * Dependency property callbacks push MaxDuration, ItemSource, Ruler, ElapsedTicks and the rewind
 * and stop commands into Canvas. Mouse, keyboard, size and visibility events on Canvas are turned
 * into calls to its methods, with positions measured against this control. The playback and zoom
 * methods delegate to Canvas in the same way. Scroll size and position live in plain
 * change-notifying properties that the constructor pairs by name with Canvas properties. Button
 * enable flags are read live from Canvas, and ButtonEnablesChange is raised when ItemSource
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AlbeDor.Model.Base;
using AlbeDor.UI.Desktop.WPF.Annotations;
using AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// Interaction logic for ScenarioTimelineControl.xaml
    /// </summary>
    public partial class ScenarioTimelineControl : UserControl, INotifyPropertyChanged, IScrollContent
    {
        /// <summary>
        /// Registered with only a change callback, so the value starts at the long default of zero,
        /// and that starting value is never sent to Canvas; OnMaxLengthChanged copies only later
        /// changes to Canvas.MaxDuration.
        /// </summary>
        public static readonly DependencyProperty MaxDurationProperty = DependencyProperty.Register(
            "MaxDuration", typeof(long), typeof(ScenarioTimelineControl),
            new PropertyMetadata(OnMaxLengthChanged));

        /// <summary>
        /// Raised only from OnItemSourceChanged, after Canvas.MasterSource has been set, because
        /// ForwardBtnEnable, BackwardBtnEnable and PlayBtnEnable never raise PropertyChanged
        /// themselves.
        /// </summary>
        public event EventHandler ButtonEnablesChange;

        public ScenarioTimelineControl()
        {
            InitializeComponent();
            // Focus in Canvas_MouseLeftButtonDown succeeds only on a focusable element, and
            // Canvas_KeyDown needs that focus to receive Escape.
            Canvas.Focusable = true;
            Canvas.Background = new SolidColorBrush(Color.FromRgb(39, 43, 51));
            // Each pair names a Canvas property and the same-named property on this control as
            // plain strings, so renaming FullHeight, VerticalPosition, HorizontalPosition,
            // FullWidth or IsPlay on either side means updating these strings; the array is kept
            // in _bindingObjects for the life of the control.
            _bindingObjects = new[]
            {
                new BindingTwoObjects( Canvas, "FullHeight", this, "FullHeight" ),
                new BindingTwoObjects( Canvas, "VerticalPosition", this, "VerticalPosition" ),
                new BindingTwoObjects( Canvas, "HorizontalPosition", this, "HorizontalPosition" ),
                new BindingTwoObjects( Canvas, "FullWidth", this, "FullWidth" ),
                new BindingTwoObjects( Canvas, "IsPlay", this, "IsPlay" )
            };

            // The handlers are attached to Canvas, yet the mouse handlers measure positions with
            // e.GetPosition(this), relative to this control.
            Canvas.MouseLeftButtonDown += Canvas_MouseLeftButtonDown;
            Canvas.MouseLeftButtonUp += Canvas_MouseLeftButtonUp;
            Canvas.MouseMove += Canvas_MouseMove;
            Canvas.MouseLeave += Canvas_MouseLeave;
            Canvas.MouseWheel += Canvas_MouseWheel;
            Canvas.MouseRightButtonDown += Canvas_MouseRightButtonDown;
            Canvas.KeyDown += Canvas_KeyDown;
            Canvas.IsVisibleChanged += Canvas_IsVisibleChanged;
            Canvas.SizeChanged += Canvas_SizeChanged;
        }

        public long MaxDuration
        {
            get => (long)GetValue( MaxDurationProperty );
            set => SetValue( MaxDurationProperty, value );
        }

        /// <summary>
        /// There is no default collection, and each new value, null included, is passed straight to
        /// Canvas.MasterSource.
        /// </summary>
        public static readonly DependencyProperty ItemSourceProperty = DependencyProperty.Register(
            "ItemSource",
            typeof(System.Collections.ObjectModel.ObservableCollection<ITimeline>), typeof(ScenarioTimelineControl),
            new FrameworkPropertyMetadata(null, OnItemSourceChanged) );

        public System.Collections.ObjectModel.ObservableCollection<ITimeline> ItemSource
        {
            get => GetValue( ItemSourceProperty ) as System.Collections.ObjectModel.ObservableCollection<ITimeline>;
            set => SetValue( ItemSourceProperty, value );
        }

        /// <summary>
        /// Runs only when a different collection instance is assigned, so adding or removing items
        /// in the current ObservableCollection does not reach this callback or raise
        /// ButtonEnablesChange.
        /// </summary>
        private static void OnItemSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ScenarioTimelineControl;
            if(control != null)
            {
                control.Canvas.MasterSource = control.ItemSource;
                control.ButtonEnablesChange?.Invoke( control, EventArgs.Empty );
            }
        }

        /// <summary>
        /// The default range never reaches Canvas, because OnRulerChanged runs only when Ruler
        /// changes away from it.
        /// </summary>
        public static readonly DependencyProperty RulerProperty = DependencyProperty.Register(
            "Ruler", typeof(Range<long>), typeof(ScenarioTimelineControl),
            new FrameworkPropertyMetadata( new Range<long>( 0, 10000 ), OnRulerChanged ) );
        public Range<long> Ruler
        {
            get => (Range<long>)GetValue( RulerProperty );
            set => SetValue( RulerProperty, value );
        }
        private static void OnRulerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ScenarioTimelineControl;
            if(control == null)
            {
                return;
            }

            control.Canvas.Ruler = control.Ruler;
        }

        /// <summary>
        /// Unlike RewindCommand and StopCommand this has no change callback, so it is not forwarded
        /// to Canvas here; OnDrop hands dropped data to Canvas.OnDropObject directly.
        /// </summary>
        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.Register(
            "DropCommand", typeof(ICommand), typeof(ScenarioTimelineControl),
            new FrameworkPropertyMetadata( null ) );
		public ICommand DropCommand
        {
            get => GetValue( DropCommandProperty ) as ICommand;
            set => SetValue( DropCommandProperty, value );
        }


        public static readonly DependencyProperty RewindCommandProperty = DependencyProperty.Register(
            "RewindCommand", typeof(ICommand), typeof(ScenarioTimelineControl),
            new FrameworkPropertyMetadata( null, OnRewindCommandChange ) );
        public ICommand RewindCommand
        {
            get => GetValue( RewindCommandProperty ) as ICommand;
            set => SetValue( RewindCommandProperty, value );
        }
        private static void OnRewindCommandChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ScenarioTimelineControl;

            if(control == null)
            {
                return;
            }

            // Uses e.NewValue as ICommand, so clearing the command passes null on to Canvas.
            control.Canvas.RewindCommand = e.NewValue as ICommand;

        }


        /// <summary>
        /// The long.MinValue default makes the first real tick value, even 0, count as a change, so
        /// the callback fires and Canvas.ElapsedTicks gets set; a default of 0 would drop a first
        /// value of 0.
        /// </summary>
        public static readonly DependencyProperty ElapsedTicksProperty =
            DependencyProperty.Register( "ElapsedTicks", typeof(long), typeof(ScenarioTimelineControl),
                                        new PropertyMetadata( long.MinValue, OnElapsedTicksChanged ) );
        public long ElapsedTicks
        {
            get => (long)GetValue( ElapsedTicksProperty );
            set => SetValue( ElapsedTicksProperty, value );
        }

        
        private static void OnElapsedTicksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScenarioTimelineControl control = d as ScenarioTimelineControl;

            if(control == null)
            {
                return;
            }

            control.Canvas.ElapsedTicks = (long)e.NewValue;

        }

        public static readonly DependencyProperty StopCommandProperty = DependencyProperty.Register(
            "StopCommand", typeof(ICommand), typeof(ScenarioTimelineControl),
            new FrameworkPropertyMetadata( null, OnStopCommandChange ) );

        public ICommand StopCommand
        {
            get => GetValue( StopCommandProperty ) as ICommand;
            set => SetValue( StopCommandProperty, value );
        }
        private static void OnStopCommandChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ScenarioTimelineControl;

            if (control == null)
            {
                return;
            }

            control.Canvas.StopCommand = e.NewValue as ICommand;
        }

        
        /// <summary>
        /// Stores nothing here and raises no PropertyChanged; every read and write goes to
        /// Canvas.IsPlay.
        /// </summary>
        public bool IsPlay
        {
            get => Canvas.IsPlay;
            set => Canvas.IsPlay = value;
        }
        
        public void MagnifierPlus()
        {
            // MagnifierPlus passes a step of 1 and MagnifierMinus a step of -1 to the same Canvas
            // method.
            Canvas.ScaleRulerButtonClick( 1 );
        }

        public void MagnifierMinus()
        {
            Canvas.ScaleRulerButtonClick( -1 );
        }


        public double OneItemHeight => Canvas.RulerHeight;

        public double OneItemWidth => Canvas.RulerHeight;

        #region VerticalPosition

        private double _verticalPosition;

        public double VerticalPosition
        {
            get => _verticalPosition;
            set
            {
                // Any difference makes the absolute value positive, so PropertyChanged fires only
                // on a real change: 0 to 0 raises nothing, 0 to 12.5 raises it. A NaN value fails
                // the comparison and is dropped, leaving the old position.
                if(Math.Abs( _verticalPosition - value ) > 0)
                {
                    _verticalPosition = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        #region FullHeight

        private double _fullHeight;


        public double FullHeight
        {
            get => _fullHeight;
            set
            {
                // Unlike the two position setters, this raises PropertyChanged on every
                // assignment, even when the value is unchanged.
                _fullHeight = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region FullWidth

        private double _fullWidth;


        public double FullWidth
        {
            get => _fullWidth;
            set
            {
                // Raises PropertyChanged on every assignment, as FullHeight does.
                _fullWidth = value;
                OnPropertyChanged();
            }
        }

        #endregion


        #region HorizontalPosition

        private double _horizontalPosition;

        public double HorizontalPosition
        {
            get => _horizontalPosition;
            set
            {
                // Same rule as VerticalPosition: only a real change is stored and reported, and
                // NaN is ignored.
                if(Math.Abs( _horizontalPosition - value ) > 0)
                {
                    _horizontalPosition = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        
        /// <summary>
        /// Read from Canvas on each access; listeners learn they may have changed only through
        /// ButtonEnablesChange.
        /// </summary>
        public bool ForwardBtnEnable => Canvas.ForwardBtnEnable;

        public bool BackwardBtnEnable => Canvas.BackwardBtnEnable;

        public bool PlayBtnEnable => Canvas.PlayBtnEnable;

        /// <summary>
        /// Holds the pairs built in the constructor; nothing else in this control reads it.
        /// </summary>
        private IEnumerable<BindingTwoObjects> _bindingObjects;
        
        //-------------------------------------------------------------------------------
        // Method s
        // ------------------------------------------------------------------------------
        public void ToFinish()
        {
            Canvas.PlaybackToFinish();
        }

        public void Backward()
        {
            // Backward and Forward both call PlaybackToItem and differ only in the flag, false for
            // backward and true for forward.
            Canvas.PlaybackToItem( false );
        }

        public void Forward()
        {
            Canvas.PlaybackToItem( true );
        }

        public void ToStart()
        {
            Canvas.PlaybackToStart();
        }

        //-------------------------------------------------------------------------------
        // Event handlers
        // ------------------------------------------------------------------------------

        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas.TimelineSizeChanged( e.NewSize );
        }

        private void Canvas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Canvas.TimelineVisibleChanged( (bool)e.NewValue );
        }

        private void Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // Both conditions must hold; other keys fall through untouched and are not marked
            // handled.
            if (e.Key == Key.Escape)
                if (e.IsDown)
                    Canvas.EscapeClick();
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // This is the only handler that checks Canvas for null before calling it.
            Canvas?.MyMouseLeave();
        }

        private void Canvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Canvas.MyMouseRightDown();
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled before forwarding stops the press from bubbling on to
            // parent elements.
            e.Handled = true;
            // ClickCount rises with rapid clicks: in a double click the first press arrives with 1
            // and goes to MyMouseLeftDown, and the second arrives with 2 and goes only to
            // MouseLeftDoubleClickDown.
            if (e.ClickCount > 1)
            {
                Canvas.MouseLeftDoubleClickDown(e.GetPosition(this));
            }
            else
            {
                Canvas.MyMouseLeftDown(e.GetPosition(this));
            }

            // Focus lets Canvas_KeyDown receive Escape; capture keeps MouseMove and
            // MouseLeftButtonUp arriving when the pointer leaves Canvas during a drag, until
            // Canvas_MouseLeftButtonUp releases it.
            Canvas.Focus();
            Canvas.CaptureMouse();
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Canvas.MyMouseLeftUp(e.GetPosition(this));
            Canvas.ReleaseMouseCapture();
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            Canvas.MyMouseMove(e.GetPosition(this));
        }

        private void Canvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Integer division by one standard notch of 120: a delta of 120 gives 1 and -240 gives
            // -2, but a finer delta of 40 gives 0, so movements smaller than a notch are dropped,
            // not accumulated.
            Canvas.MyMouseWheel( e.Delta/120 );
        }

        #region Override events

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            // Only the payload in the first format listed by GetFormats is read, and it goes to
            // Canvas together with the drop position relative to this control and the current
            // e.Effects.
            var data = e.Data.GetData(e.Data.GetFormats()[0]);
            Canvas.OnDropObject(e.GetPosition(this) , data, e.Effects);
        }
        #endregion
        //-------------------------------------------------------------------------------
        // Implementation INotifyPropertyChanged
        // ------------------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters above call this
        /// with no argument.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //-------------------------------------------------------------------------------
        // Dependency property handlers
        // ------------------------------------------------------------------------------
        private static void OnMaxLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScenarioTimelineControl control = d as ScenarioTimelineControl;
            if(control != null)
            {
                control.Canvas.MaxDuration = (long)e.NewValue;
            }
        }
    }
}
