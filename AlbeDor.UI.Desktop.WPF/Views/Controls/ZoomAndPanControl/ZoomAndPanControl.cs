using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ZoomAndPanControl
{
    /// <summary>
    /// Shows its content scaled by ContentScale and shifted so that the content point
    /// (ContentOffsetX, ContentOffsetY) sits at the top left of the view. Offsets are in content
    /// coordinates. Placed directly in a ScrollViewer with CanContentScroll set, it is the
    /// viewer's IScrollInfo, so the scroll bars follow the zoom and the offsets. The mouse wheel
    /// does not scroll: the owner zooms with it (NewRasterControl).
    /// </summary>
    public class ZoomAndPanControl : ContentControl, IScrollInfo
    {
        public static readonly DependencyProperty ContentScaleProperty =
            DependencyProperty.Register(nameof(ContentScale), typeof(double), typeof(ZoomAndPanControl),
                new FrameworkPropertyMetadata(1.0, OnContentScaleChanged, CoerceContentScale));

        public static readonly DependencyProperty ContentOffsetXProperty =
            DependencyProperty.Register(nameof(ContentOffsetX), typeof(double), typeof(ZoomAndPanControl),
                new FrameworkPropertyMetadata(0.0, OnContentOffsetChanged, CoerceContentOffsetX));

        public static readonly DependencyProperty ContentOffsetYProperty =
            DependencyProperty.Register(nameof(ContentOffsetY), typeof(double), typeof(ZoomAndPanControl),
                new FrameworkPropertyMetadata(0.0, OnContentOffsetChanged, CoerceContentOffsetY));

        /// <summary>
        /// One line of the scroll bar arrows, in view pixels.
        /// </summary>
        private const double LineSize = 16;

        /// <summary>
        /// The range ContentScale is kept in.
        /// </summary>
        private const double MinContentScale = 0.05;
        private const double MaxContentScale = 10;

        private readonly ScaleTransform _scaleTransform = new ScaleTransform();
        private readonly TranslateTransform _translateTransform = new TranslateTransform();
        private UIElement _content;
        private Size _unscaledExtent = new Size(0, 0);
        private Size _viewport = new Size(0, 0);

        public ZoomAndPanControl()
        {
            ClipToBounds = true;
        }

        public double ContentScale
        {
            get => (double)GetValue(ContentScaleProperty);
            set => SetValue(ContentScaleProperty, value);
        }

        public double ContentOffsetX
        {
            get => (double)GetValue(ContentOffsetXProperty);
            set => SetValue(ContentOffsetXProperty, value);
        }

        public double ContentOffsetY
        {
            get => (double)GetValue(ContentOffsetYProperty);
            set => SetValue(ContentOffsetYProperty, value);
        }

        /// <summary>
        /// The width and height of the view in content coordinates.
        /// </summary>
        public double ContentViewportWidth => ContentScale > 0 ? _viewport.Width / ContentScale : 0;
        public double ContentViewportHeight => ContentScale > 0 ? _viewport.Height / ContentScale : 0;

        /// <summary>
        /// Changes the scale and keeps the content point under the same place of the view.
        /// </summary>
        public void ZoomAboutPoint(double newContentScale, Point contentZoomFocus)
        {
            double screenX = (contentZoomFocus.X - ContentOffsetX) * ContentScale;
            double screenY = (contentZoomFocus.Y - ContentOffsetY) * ContentScale;

            ContentScale = newContentScale;

            ContentOffsetX = contentZoomFocus.X - screenX / ContentScale;
            ContentOffsetY = contentZoomFocus.Y - screenY / ContentScale;
        }

        /// <summary>
        /// Scales the content so that the rectangle (content coordinates) fills the view, and
        /// centres it.
        /// </summary>
        public void ZoomTo(Rect contentRect)
        {
            if (contentRect.Width <= 0 || contentRect.Height <= 0 || _viewport.Width <= 0 || _viewport.Height <= 0)
                return;

            ContentScale = Math.Min(_viewport.Width / contentRect.Width, _viewport.Height / contentRect.Height);

            ContentOffsetX = contentRect.X + contentRect.Width / 2 - ContentViewportWidth / 2;
            ContentOffsetY = contentRect.Y + contentRect.Height / 2 - ContentViewportHeight / 2;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template's root (a ContentPresenter by default) carries the scale and the shift.
            _content = VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as UIElement : null;
            if (_content != null)
            {
                var transforms = new TransformGroup();
                transforms.Children.Add(_scaleTransform);
                transforms.Children.Add(_translateTransform);
                _content.RenderTransform = transforms;
            }
            UpdateTransforms();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var infinite = new Size(double.PositiveInfinity, double.PositiveInfinity);
            _content?.Measure(infinite);
            _unscaledExtent = _content?.DesiredSize ?? new Size(0, 0);

            var size = constraint;
            if (double.IsInfinity(size.Width))
                size.Width = _unscaledExtent.Width * ContentScale;
            if (double.IsInfinity(size.Height))
                size.Height = _unscaledExtent.Height * ContentScale;

            UpdateViewport(size);
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _content?.Arrange(new Rect(_content.DesiredSize));
            UpdateViewport(arrangeBounds);
            return arrangeBounds;
        }

        private void UpdateViewport(Size viewport)
        {
            if (viewport == _viewport)
                return;
            _viewport = viewport;
            // A bigger or smaller view may push the offsets out of range.
            CoerceValue(ContentOffsetXProperty);
            CoerceValue(ContentOffsetYProperty);
            UpdateTransforms();
            ScrollOwner?.InvalidateScrollInfo();
        }

        private void UpdateTransforms()
        {
            _scaleTransform.ScaleX = ContentScale;
            _scaleTransform.ScaleY = ContentScale;
            _translateTransform.X = -ContentOffsetX * ContentScale;
            _translateTransform.Y = -ContentOffsetY * ContentScale;
        }

        private static void OnContentScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ZoomAndPanControl)d;
            // The reachable offsets depend on the scale.
            control.CoerceValue(ContentOffsetXProperty);
            control.CoerceValue(ContentOffsetYProperty);
            control.UpdateTransforms();
            control.ScrollOwner?.InvalidateScrollInfo();
        }

        private static object CoerceContentScale(DependencyObject d, object baseValue)
        {
            return Math.Min(Math.Max((double)baseValue, MinContentScale), MaxContentScale);
        }

        private static void OnContentOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ZoomAndPanControl)d;
            control.UpdateTransforms();
            control.ScrollOwner?.InvalidateScrollInfo();
        }

        /// <summary>
        /// The offset stays between 0 and the point where the content's far edge meets the view's
        /// far edge; content narrower than the view stays at 0.
        /// </summary>
        private static object CoerceContentOffsetX(DependencyObject d, object baseValue)
        {
            var control = (ZoomAndPanControl)d;
            double max = Math.Max(0, control._unscaledExtent.Width - control.ContentViewportWidth);
            return Math.Min(Math.Max((double)baseValue, 0), max);
        }

        private static object CoerceContentOffsetY(DependencyObject d, object baseValue)
        {
            var control = (ZoomAndPanControl)d;
            double max = Math.Max(0, control._unscaledExtent.Height - control.ContentViewportHeight);
            return Math.Min(Math.Max((double)baseValue, 0), max);
        }

        #region IScrollInfo

        public bool CanVerticallyScroll { get; set; }
        public bool CanHorizontallyScroll { get; set; }
        public ScrollViewer ScrollOwner { get; set; }

        public double ExtentWidth => _unscaledExtent.Width * ContentScale;
        public double ExtentHeight => _unscaledExtent.Height * ContentScale;
        public double ViewportWidth => _viewport.Width;
        public double ViewportHeight => _viewport.Height;
        public double HorizontalOffset => ContentOffsetX * ContentScale;
        public double VerticalOffset => ContentOffsetY * ContentScale;

        public void SetHorizontalOffset(double offset) => ContentOffsetX = offset / ContentScale;
        public void SetVerticalOffset(double offset) => ContentOffsetY = offset / ContentScale;

        public void LineUp() => ContentOffsetY -= LineSize / ContentScale;
        public void LineDown() => ContentOffsetY += LineSize / ContentScale;
        public void LineLeft() => ContentOffsetX -= LineSize / ContentScale;
        public void LineRight() => ContentOffsetX += LineSize / ContentScale;

        public void PageUp() => ContentOffsetY -= ContentViewportHeight;
        public void PageDown() => ContentOffsetY += ContentViewportHeight;
        public void PageLeft() => ContentOffsetX -= ContentViewportWidth;
        public void PageRight() => ContentOffsetX += ContentViewportWidth;

        public void MouseWheelUp() { }
        public void MouseWheelDown() { }
        public void MouseWheelLeft() { }
        public void MouseWheelRight() { }

        public Rect MakeVisible(Visual visual, Rect rectangle) => rectangle;

        #endregion
    }
}
