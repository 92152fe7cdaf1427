/*
 * Draws custom vertical and horizontal scroll bars for an IScrollContent and keeps them in step
 * with that content's scroll offsets. When loaded, the control binds its own dependency properties
 * to the content's full size and positions. A new full size rebuilds that axis's bar, and a new
 * position moves its thumb. Thumb drags, track clicks, arrow buttons and the wheel all go through
 * the Increase/Reduce helpers and SetVerticalPosition/SetHorizontalPosition. Those write the
 * offset to a private field and to ScrollContent, then place the thumb. The per-axis
 * Set...ScrollProperty methods measure the visible content, decide whether the axis can scroll,
 * and detach then reattach the input handlers so rebuilds do not stack them; Dispose detaches
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using AlbeDor.UI.Desktop.WPF.Annotations;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class CustomScroll : INotifyPropertyChanged, IDisposable
    {
        public CustomScroll()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The content being scrolled. The bindings to its size and position are created only in
        /// CustomScroll_OnLoaded, so it has to be set before load for the bars to follow it.
        /// </summary>
        public static readonly DependencyProperty ScrollContentProperty =
            DependencyProperty.Register("ScrollContent", typeof(IScrollContent), typeof(CustomScroll), new UIPropertyMetadata(null));

        public IScrollContent ScrollContent
        {
            get { return (IScrollContent)GetValue(ScrollContentProperty); }
            set { SetValue(ScrollContentProperty, value); }
        }

        /// <summary>
        /// Defaults to VisibleAsNeded, so the horizontal row shrinks to nothing whenever the
        /// content fits its width.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollProperty =
            DependencyProperty.Register("HorizontalScroll", typeof(ScrollVisible), typeof(CustomScroll), new UIPropertyMetadata(ScrollVisible.VisibleAsNeded));

        public ScrollVisible HorizontalScroll
        {
            get { return (ScrollVisible)GetValue(HorizontalScrollProperty); }
            set { SetValue(HorizontalScrollProperty, value); }
        }

        /// <summary>
        /// Defaults to VisibleAlways, so when the content fits, the vertical bar stays in the
        /// layout and only its Up and Down buttons are disabled.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollProperty =
            DependencyProperty.Register("VerticalScroll", typeof(ScrollVisible), typeof(CustomScroll), new UIPropertyMetadata(ScrollVisible.VisibleAlways));

        public ScrollVisible VerticalScroll
        {
            get { return (ScrollVisible)GetValue(VerticalScrollProperty); }
            set { SetValue(VerticalScrollProperty, value); }
        }

        /// <summary>
        /// Rebuilds the vertical bar whenever the bound full height changes, unless that axis is
        /// CollapsedAlways or there is no content yet.
        /// </summary>
        private static void FullHeightChange(DependencyObject depObj, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var scroll = depObj as CustomScroll;
            if (scroll.ScrollContent != null && !(scroll.VerticalScroll == ScrollVisible.CollapsedAlways))
            {
                scroll.SetVerticalScrollProperty();
            }
        }

        /// <summary>
        /// Bound TwoWay to ScrollContent.FullHeight on load; its change callback is how growing or
        /// shrinking content resizes the vertical thumb.
        /// </summary>
        public static readonly DependencyProperty FullHeightProperty =
            DependencyProperty.Register("FullHeight", typeof(double), typeof(CustomScroll), new UIPropertyMetadata(0.0,FullHeightChange));

        public double FullHeight
        {
            get { return (double)GetValue(FullHeightProperty); }
            set { SetValue(FullHeightProperty, value); }
        }

        private static void FullWidthChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scroll = d as CustomScroll;
            if (scroll.ScrollContent != null && !(scroll.HorizontalScroll == ScrollVisible.CollapsedAlways))
            {
                scroll.SetHorizontalScrollProperty();
            }
        }

        public static readonly DependencyProperty FullWidthProperty =
            DependencyProperty.Register("FullWidth", typeof(double), typeof(CustomScroll), new UIPropertyMetadata(0.0, FullWidthChange));

        public double FullWidth
        {
            get { return (double)GetValue(FullWidthProperty); }
            set { SetValue(FullWidthProperty, value); }
        }

        /// <summary>
        /// Bound TwoWay to ScrollContent.VerticalPosition, so an offset changed by the content
        /// itself moves the thumb here.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionProperty =
            DependencyProperty.Register("VerticalPosition", typeof(double), typeof(CustomScroll), new UIPropertyMetadata(0.0,OnVerticalPositionChanged));

        /// <summary>
        /// When this control sets ScrollContent.VerticalPosition and the content reports it back
        /// through the binding, the value equals _verticalPosition. SetVerticalPosition then
        /// ignores it, which ends the round trip.
        /// </summary>
        private static void OnVerticalPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CustomScroll).SetVerticalPosition((double)e.NewValue);
        }

        public double VerticalPosition
        {
            get { return (double)GetValue(VerticalPositionProperty); }
            set { SetValue(VerticalPositionProperty, value); }
        }

        /// <summary>
        /// Position changes of 0.01 or less are treated as no change; this also stops the feedback
        /// between the bindings and the Try...Position methods.
        /// </summary>
        private const float Delta = 0.01f;
        /// <summary>
        /// Lower limit for the thumb's length in pixels, so a very long content still leaves a
        /// thumb that can be grabbed.
        /// </summary>
        private const double MinThumbSize = 20d;

        /// <summary>
        /// Bound OneWay, unlike the vertical position. The content's horizontal offset flows in
        /// here, while this control pushes its own offset by writing
        /// ScrollContent.HorizontalPosition directly.
        /// </summary>
        public static readonly DependencyProperty HorizontalPositionProperty =
            DependencyProperty.Register("HorizontalPosition", typeof(double), typeof(CustomScroll), new UIPropertyMetadata(0.0, OnPositionChanged));

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CustomScroll).SetHorizontalPosition((double)e.NewValue);
        }

        public double HorizontalPosition
        {
            get { return (double)GetValue(HorizontalPositionProperty); }
            set { SetValue(HorizontalPositionProperty, value); }
        }

        /// <summary>
        /// Without content there is nothing to bind, so the control stays inert. Otherwise it wires
        /// the four bindings and then starts watching mouse movement for thumb drags.
        /// </summary>
        private void CustomScroll_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ScrollContent == null)
            {
                return;
            }
            var fullHeightBinding = new Binding
            {
                Source = ScrollContent,
                Path =new PropertyPath("FullHeight"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            this.SetBinding(FullHeightProperty, fullHeightBinding);
            var fullWidthBinding = new Binding
            {
                Source = ScrollContent,
                Path = new PropertyPath("FullWidth"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            this.SetBinding(FullWidthProperty, fullWidthBinding);
            var horPositionBinding = new Binding
            {
                Source = ScrollContent,
                Path = new PropertyPath("HorizontalPosition"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };            
            this.SetBinding(HorizontalPositionProperty, horPositionBinding);
            var vertPositionBinding = new Binding
            {
                Source = ScrollContent,
                Path = new PropertyPath("VerticalPosition"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            this.SetBinding(VerticalPositionProperty, vertPositionBinding);
            // Preview on the whole control rather than on the thumb, so a drag keeps tracking
            // after the pointer slides off the thumb.
            this.PreviewMouseMove += OnMouseMove;
        }

        /// <summary>
        /// Point inside the thumb where the left button went down; drags keep this offset so the
        /// thumb does not jump under the pointer.
        /// </summary>
        private Point _fixedMousePositionOnThumb;

        /// <summary>
        /// Starts a drag. A sender named "VertThumb" selects the vertical axis; any other sender is
        /// treated as the horizontal thumb. Exactly one drag flag is left set.
        /// </summary>
        private void ThumbOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            _fixedMousePositionOnThumb = Mouse.GetPosition(sender as ContentControl);
            if ((sender as ContentControl).Name == "VertThumb")
            {
                _isVertDrag = true;
                _isHorDrag = false;
            }
            else
            {
                _isHorDrag = true;
                _isVertDrag = false;
            }
        }

        /// <summary>
        /// Drag flags. At most one is true, and both are cleared when the button is released or
        /// seen released during a move.
        /// </summary>
        private bool _isVertDrag;
        private bool _isHorDrag;

        /// <summary>
        /// Converts the pointer position on the dragged track into a content offset. If the button
        /// is no longer pressed, for example after a release outside the thumb, the drag ends here
        /// instead.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            if (mouseEventArgs.LeftButton != MouseButtonState.Pressed)
            {
                _isVertDrag = false;
                _isHorDrag = false;
                return;
            }
            if (_isVertDrag)
            {
                double pos;
                var mousePos = Mouse.GetPosition(VertCanvas);
                // Above the grab point the offset pins to 0. Past the point where the thumb's
                // bottom would leave the canvas, it pins to the last page, FullHeight minus the
                // visible height.
                if (mousePos.Y < _fixedMousePositionOnThumb.Y)
                {
                    pos = 0;
                }
                else if (mousePos.Y > VertCanvas.ActualHeight - (VertThumb.ActualHeight - _fixedMousePositionOnThumb.Y))
                {
                    pos = ScrollContent.FullHeight - _contentActualHeight;
                }
                else
                {
                    // Example: canvas 200, FullHeight 1000, grab offset 5, pointer at 105 gives
                    // (105 - 5) * (1000 / 200) = 500.
                    pos = (mousePos.Y - _fixedMousePositionOnThumb.Y) * (ScrollContent.FullHeight / VertCanvas.ActualHeight);
                }
                SetVerticalPosition(pos);
            }
            else if (_isHorDrag)
            {
                double pos;
                var mousePos = Mouse.GetPosition(HorCanvas);
                if (mousePos.X < _fixedMousePositionOnThumb.X)
                {
                    pos = 0;
                }
                else if (mousePos.X > HorCanvas.ActualWidth - (HorThumb.ActualWidth - _fixedMousePositionOnThumb.X))
                {
                    pos = ScrollContent.FullWidth - _contentActualWidth;
                }
                else
                {
                    // Same mapping as the vertical case along X: the thumb's left edge in canvas
                    // pixels times FullWidth per canvas pixel.
                    pos = (mousePos.X - _fixedMousePositionOnThumb.X) * (ScrollContent.FullWidth / HorCanvas.ActualWidth);
                }
                SetHorizontalPosition(pos);
            }

        }

        /// <summary>
        /// Ends any drag when the button is released over a thumb.
        /// </summary>
        private void ThumbOnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            _isVertDrag = false;
            _isHorDrag = false;
        }

        /// <summary>
        /// Wheel scrolling is vertical only: a positive delta moves toward the top and a negative
        /// one toward the bottom, each by whole or partial item heights.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //ctrl is down
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }
            // The delta is divided as a fraction, so a wheel delta below 120 in size gives a
            // proportionally smaller step. A delta of -240 with OneItemHeight 20
            // gives a step of 40, scrolling down.
            var step = Math.Abs(e.Delta / 120.0) * ScrollContent.OneItemHeight;
            if (e.Delta > 0)
            {
                ReduceVerticalPosition(step);
            }
            else
            {
                IncreaseVerticalPosition(step);
            }
        }

        /// <summary>
        /// After refreshing the axes, the method returns as long as one of them can be shown. It
        /// falls through to the reset below only when there is no content or both axes are
        /// CollapsedAlways.
        /// </summary>
        private void ScrollContent_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ScrollContent != null)
            {
                // Each axis that is not CollapsedAlways is refreshed on a size change.
                if (VerticalScroll != ScrollVisible.CollapsedAlways)
                {
                    SetVerticalScrollProperty();
                }
                if (HorizontalScroll != ScrollVisible.CollapsedAlways)
                {
                    SetHorizontalScrollProperty();
                }
                if (VerticalScroll != ScrollVisible.CollapsedAlways || HorizontalScroll != ScrollVisible.CollapsedAlways)
                {
                    return;
                }
            }
            // Full reset: every button is disabled, both thumbs are hidden, and the visible sizes
            // are zeroed so paging and the Increase helpers do nothing.
            UpBtn.IsEnabled = false;
            DownBtn.IsEnabled = false;
            LeftBtn.IsEnabled = false;
            RightBtn.IsEnabled = false;
            HorThumb.Visibility = Visibility.Collapsed;
            VertThumb.Visibility = Visibility.Collapsed;
            _contentActualHeight = 0;
            _contentActualWidth = 0;
        }

        /// <summary>
        /// Track click paging: a click before the thumb moves back one visible page and a click
        /// after it moves forward one page. A click on the thumb itself, or on an axis with a
        /// visible size of 0 (nothing to scroll), does nothing.
        /// </summary>
        private void CanvasOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var mousePos = Mouse.GetPosition(sender as Canvas);
            var canvas = sender as Canvas;
            switch (canvas.Name)
            {
                case "VertCanvas":
                    if (_contentActualHeight <= 0)
                    {
                        break;
                    }
                    // Compares against the thumb's last computed top and height, which the Refresh
                    // methods keep in _vertThumbCanvasTop and _vertThumbHeight.
                    if (mousePos.Y < _vertThumbCanvasTop)
                    {
                        ReduceVerticalPosition(_contentActualHeight);
                    }
                    else if(mousePos.Y > _vertThumbCanvasTop + _vertThumbHeight)
                    {
                        IncreaseVerticalPosition(_contentActualHeight);
                    }
                    break;
                case "HorCanvas":
                    if (_contentActualWidth <= 0)
                    {
                        break;
                    }
                    if (mousePos.X < _horThumbCanvasLeft)
                    {
                        ReduceHorizontalPosition(_contentActualWidth);
                    }
                    else if (mousePos.X > _horThumbCanvasLeft + _horThumbWidth)
                    {
                        IncreaseHorizontalPosition(_contentActualWidth);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Arrow buttons step by one item size from ScrollContent. A sender with any other name is
        /// ignored.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            switch ((sender as RepeatButton).Name)
            {
                case "UpBtn":
                    ReduceVerticalPosition(ScrollContent.OneItemHeight);
                    break;
                case "DownBtn":
                    IncreaseVerticalPosition(ScrollContent.OneItemHeight);
                    break;
                case "LeftBtn":
                    ReduceHorizontalPosition(ScrollContent.OneItemWidth);
                    break;
                case "RightBtn":
                    IncreaseHorizontalPosition(ScrollContent.OneItemWidth);
                    break;
            }
        }

        /// <summary>
        /// Stops at the last page. Example: FullWidth 1000, visible 100, offset 850, step 100 gives
        /// a remaining 50, so the step shrinks to 50 and the offset becomes 900.
        /// </summary>
        private void IncreaseHorizontalPosition(double step)
        {
            if (ScrollContent.FullWidth - (_horizontalPosition + _contentActualWidth) > 0)
            {
                step = Math.Min(step, ScrollContent.FullWidth - (_horizontalPosition + _contentActualWidth));
                SetHorizontalPosition(_horizontalPosition + step);
            }
        }

        /// <summary>
        /// Stops at 0. Example: offset 30 with step 100 shrinks the step to 30 and lands on 0.
        /// </summary>
        private void ReduceHorizontalPosition(double step)
        {
            if (_horizontalPosition > 0)
            {
                step = Math.Min(_horizontalPosition, step);
                SetHorizontalPosition(_horizontalPosition - step);
            }
        }

        /// <summary>
        /// Last computed thumb placement and size in canvas pixels, used for track-click hit tests
        /// and for clamping.
        /// </summary>
        private double _horThumbCanvasLeft;
        private double _vertThumbCanvasTop;
        private double _vertThumbHeight;
        private double _horThumbWidth;
        /// <summary>
        /// Visible content size per axis; 0 means the axis cannot scroll, either because the
        /// content fits or because it has not been measured.
        /// </summary>
        private double _contentActualHeight;
        private double _contentActualWidth;
        /// <summary>
        /// Last offsets pushed to ScrollContent; each new value is compared against these before
        /// anything changes.
        /// </summary>
        private double _verticalPosition;
        private double _horizontalPosition;

        /// <summary>
        /// Moves the thumb only when the offset really changed, so repeated or bound-back values
        /// cost nothing.
        /// </summary>
        private void SetVerticalPosition(double pos)
        {
            if(TrySetVerticalPosition(pos))
            {
                RefreshVertThumbCanvasTop();
            }
        }

        /// <summary>
        /// Negative offsets are clamped to 0, but there is no upper clamp here; callers such as
        /// IncreaseVerticalPosition and the drag code limit the far end. Returns false without
        /// content or for a change within Delta.
        /// </summary>
        private bool TrySetVerticalPosition(double pos)
        {
            pos = Math.Max(pos, 0);
            if (ScrollContent != null && Math.Abs(pos - _verticalPosition) > Delta)
            {
                _verticalPosition = pos;
                ScrollContent.VerticalPosition = pos;
                return true;
            }
            return false;

        }

        private void SetHorizontalPosition(double pos)
        {
            if (TrySetHorizontalPosition(pos))
            {
                RefreshHorThumbCanvasLeft();
            }
        }

        /// <summary>
        /// Horizontal counterpart of TrySetVerticalPosition, with the same clamp to 0 and the same
        /// Delta check.
        /// </summary>
        private bool TrySetHorizontalPosition(double pos)
        {
            pos = Math.Max(pos, 0);
            if (ScrollContent != null && Math.Abs(pos - _horizontalPosition) > Delta)
            {
                _horizontalPosition = pos;
                ScrollContent.HorizontalPosition = pos;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Same last-page limit as IncreaseHorizontalPosition; the step is cut to the remaining
        /// distance when it would overshoot FullHeight.
        /// </summary>
        private void IncreaseVerticalPosition(double step)
        {
            if (ScrollContent.FullHeight - (_verticalPosition + _contentActualHeight) > 0)
            {
                if (_verticalPosition + _contentActualHeight + step >= ScrollContent.FullHeight)
                {
                    step = ScrollContent.FullHeight - (_verticalPosition + _contentActualHeight);
                }
                SetVerticalPosition(_verticalPosition + step);
            }
        }

        /// <summary>
        /// Same zero limit as ReduceHorizontalPosition.
        /// </summary>
        private void ReduceVerticalPosition(double step)
        {
            if (_verticalPosition > 0)
            {
                step = Math.Min(_verticalPosition, step);
                SetVerticalPosition(_verticalPosition - step);
            }
        }

        /// <summary>
        /// Re-measures the horizontal axis. Handlers are removed first, so the branch that scrolls
        /// can add them back without leaving duplicates.
        /// </summary>
        private void SetHorizontalScrollProperty()
        {
            UnsubscribingHorizontal();
            double actualWidth;
            // ScrollContent must be a UserControl here. The axis counts as not scrollable when the
            // width is 0 or less or already covers FullWidth. In that case the offset resets to 0,
            // and the row collapses (VisibleAsNeded) or the buttons are disabled (other modes).
            if (!double.TryParse((this.ScrollContent as UserControl).ActualWidth.ToString(), out actualWidth) ||
                actualWidth <= 0 || actualWidth >= ScrollContent.FullWidth)
            {
                _contentActualWidth = 0;
                TrySetHorizontalPosition(0);
                if (HorizontalScroll == ScrollVisible.VisibleAsNeded)
                {
                    RowHor.Height = new GridLength(0, GridUnitType.Star);
                }
                else
                {
                    LeftBtn.IsEnabled = false;
                    RightBtn.IsEnabled = false;
                }
                HorThumb.Width = 0;
            }
            else
            {
                _contentActualWidth = actualWidth;
                if (HorizontalScroll == ScrollVisible.VisibleAsNeded)
                {
                    RowHor.Height = GridLength.Auto;
                    HorCanvas.Visibility = Visibility.Visible;
                }
                else
                {
                    LeftBtn.IsEnabled = true;
                    RightBtn.IsEnabled = true;
                    HorThumb.Visibility = Visibility.Visible;
                }

                // The width is set before the left edge because the left position is derived from
                // the thumb's width.
                RefreshHorThumbWidth();
                RefreshHorThumbCanvasLeft();
                LeftBtn.Click += ButtonBase_OnClick;
                RightBtn.Click += ButtonBase_OnClick;
                HorCanvas.MouseLeftButtonUp += CanvasOnMouseUp;
                HorThumb.PreviewMouseLeftButtonDown += ThumbOnMouseLeftButtonDown;
                HorThumb.PreviewMouseLeftButtonUp += ThumbOnMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Vertical counterpart of SetHorizontalScrollProperty. In the non-scrolling branch, the
        /// column collapses instead of a row, and the wheel handler is part of the set that is
        /// removed and re-added.
        /// </summary>
        private void SetVerticalScrollProperty()
        {
            UnsubscribingVertical();
            double actualHeight;
            if (!double.TryParse((this.ScrollContent as UserControl).ActualHeight.ToString(), out actualHeight) ||
                actualHeight <= 0 || actualHeight >= ScrollContent.FullHeight)
            {
                _contentActualHeight = 0;
                TrySetVerticalPosition(0);
                if (VerticalScroll == ScrollVisible.VisibleAsNeded)
                {
                    ColVert.Width = new GridLength(0, GridUnitType.Star);
                }
                else
                {
                    UpBtn.IsEnabled = false;
                    DownBtn.IsEnabled = false;
                }
                VertThumb.Height = 0;
            }
            else
            {
                _contentActualHeight = actualHeight;
                if (VerticalScroll == ScrollVisible.VisibleAsNeded)
                {
                    ColVert.Width = GridLength.Auto;
                }
                else
                {
                    UpBtn.IsEnabled = true;
                    DownBtn.IsEnabled = true;
                }
                // The height must be refreshed first: RefreshVertThumbCanvasTop clamps the thumb
                // using _vertThumbHeight.
                RefreshVertThumbHeight();
                RefreshVertThumbCanvasTop();
                if (VerticalScroll != ScrollVisible.CollapsedAlways && _contentActualHeight > 0)
                {
                    UpBtn.Click += ButtonBase_OnClick;
                    DownBtn.Click += ButtonBase_OnClick;
                    VertCanvas.MouseLeftButtonUp += CanvasOnMouseUp;
                    VertThumb.PreviewMouseLeftButtonDown += ThumbOnMouseLeftButtonDown;
                    VertThumb.PreviewMouseLeftButtonUp += ThumbOnMouseLeftButtonUp;
                    MouseWheel += OnMouseWheel;
                }
            }
        }

        /// <summary>
        /// Detaches the input handlers of both axes, each only if that axis is not CollapsedAlways.
        /// </summary>
        public void Dispose()
        {
            UnsubscribingHorizontal();
            UnsubscribingVertical();
        }

        /// <summary>
        /// Skipped for CollapsedAlways axes, matching the fact that their Set...ScrollProperty is
        /// not called from the size and full-width callbacks.
        /// </summary>
        private void UnsubscribingHorizontal()
        {
            if (HorizontalScroll != ScrollVisible.CollapsedAlways)
            {
                LeftBtn.Click -= ButtonBase_OnClick;
                RightBtn.Click -= ButtonBase_OnClick;
                HorCanvas.MouseLeftButtonUp -= CanvasOnMouseUp;
                HorThumb.PreviewMouseLeftButtonDown -= ThumbOnMouseLeftButtonDown;
                HorThumb.PreviewMouseLeftButtonUp -= ThumbOnMouseLeftButtonUp;
            }
        }

        private void UnsubscribingVertical()
        {
            if (VerticalScroll != ScrollVisible.CollapsedAlways)
            {
                UpBtn.Click -= ButtonBase_OnClick;
                DownBtn.Click -= ButtonBase_OnClick;
                VertCanvas.MouseLeftButtonUp -= CanvasOnMouseUp;
                VertThumb.PreviewMouseLeftButtonDown -= ThumbOnMouseLeftButtonDown;
                VertThumb.PreviewMouseLeftButtonUp -= ThumbOnMouseLeftButtonUp;
                MouseWheel -= OnMouseWheel;
            }
        }

        /// <summary>
        /// Places the horizontal thumb from the current offset and then writes the offset back as
        /// the value that position represents. A thumb pushed against the track end therefore also
        /// pulls the offset back.
        /// </summary>
        private void RefreshHorThumbCanvasLeft()
        {
            if (ScrollContent != null)
            {
                if (ScrollContent.FullWidth <= 0 || ScrollContent.FullWidth <= _contentActualWidth || _horizontalPosition < 0)
                {
                    _horThumbCanvasLeft = 0;
                }
                else
                {
                    // Maps the offset range (FullWidth minus visible width) onto the free track
                    // (canvas minus thumb). Example: offset 450, canvas 200, thumb 20, FullWidth
                    // 1000, visible 100 gives 450 * 180 / 900 = 90.
                    _horThumbCanvasLeft = _horizontalPosition *
                                          (HorCanvas.ActualWidth - HorThumb.ActualWidth) /
                                          (ScrollContent.FullWidth - _contentActualWidth);
                    _horThumbCanvasLeft = Math.Min(_horThumbCanvasLeft, HorCanvas.ActualWidth - HorThumb.ActualWidth);
                }
                // Inverse of the mapping above. When canvas and thumb are the same size the free
                // track is empty, so the offset is taken as 0 instead of dividing by zero.
                var posValue = Math.Abs(HorCanvas.ActualWidth - HorThumb.ActualWidth) > 0 ? (_horThumbCanvasLeft * (ScrollContent.FullWidth - _contentActualWidth)) /
                                      (HorCanvas.ActualWidth - HorThumb.ActualWidth) : 0;
                TrySetHorizontalPosition(posValue);
                Canvas.SetLeft(HorThumb, _horThumbCanvasLeft);
            }
        }

        /// <summary>
        /// Vertical counterpart of RefreshHorThumbCanvasLeft: thumb top from offset, then the
        /// offset re-derived from the clamped top.
        /// </summary>
        private void RefreshVertThumbCanvasTop()
        {
            if (ScrollContent != null)
            {
                if (ScrollContent.FullHeight <= 0 || ScrollContent.FullHeight <= _contentActualHeight || _verticalPosition < 0)
                {
                    _vertThumbCanvasTop = 0;
                }
                else
                {
                    _vertThumbCanvasTop = _verticalPosition *
                                          (VertCanvas.ActualHeight - VertThumb.ActualHeight) /
                                          (ScrollContent.FullHeight - _contentActualHeight);
                    // Keeps the thumb's bottom inside the canvas. This matters when MinThumbSize
                    // has made the thumb longer than its proportional size.
                    if (_vertThumbCanvasTop + _vertThumbHeight > VertCanvas.ActualHeight)
                    {
                        _vertThumbCanvasTop = VertCanvas.ActualHeight - _vertThumbHeight;
                    }
                }
                // Converts the final top back into an offset; an empty free track yields 0.
                var posValue = Math.Abs(VertCanvas.ActualHeight - VertThumb.ActualHeight) > 0 ? (_vertThumbCanvasTop *
                                             (ScrollContent.FullHeight - _contentActualHeight)) /
                                            (VertCanvas.ActualHeight - VertThumb.ActualHeight) : 0;
                TrySetVerticalPosition(posValue);
                Canvas.SetTop(VertThumb, _vertThumbCanvasTop);
            }
        }

        /// <summary>
        /// Thumb length is the visible share of the content scaled to the track, with MinThumbSize
        /// as the floor. Example: visible 100, canvas 200, FullHeight 1000 gives 20; visible 50
        /// would give 10, raised to 20.
        /// </summary>
        private void RefreshVertThumbHeight()
        {
            if (ScrollContent == null ||ScrollContent.FullHeight <= 0 || _contentActualHeight <= 0)
            {
                _vertThumbHeight = 0;
            }
            else
            {
                var height = _contentActualHeight * (VertCanvas.ActualHeight / ScrollContent.FullHeight);
                _vertThumbHeight = Math.Max(height, MinThumbSize);
            }
            VertThumb.Height = _vertThumbHeight;
        }

        /// <summary>
        /// Same proportion for the horizontal thumb's width, with the same MinThumbSize floor.
        /// </summary>
        private void RefreshHorThumbWidth()
        {
            if (ScrollContent == null ||ScrollContent.FullWidth <= 0 || _contentActualWidth <= 0)
            {
                _horThumbWidth = 0;
            }
            else
            {
                var width = _contentActualWidth * (HorCanvas.ActualWidth / ScrollContent.FullWidth);
                _horThumbWidth = Math.Max(width, MinThumbSize);
            }
            HorThumb.Width = _horThumbWidth;
        }

        /// <summary>
        /// Passes this control's new DataContext on to the content, when the content is a
        /// FrameworkElement.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ScrollContent is FrameworkElement scroll)
            {
                scroll.DataContext = e.NewValue;                
            }
        }

        #region INotifyPropertyChanged variables

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the calling member's name when none is given.
        /// </summary>
        [AlbeDor.UI.Desktop.WPF.Annotations.NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
