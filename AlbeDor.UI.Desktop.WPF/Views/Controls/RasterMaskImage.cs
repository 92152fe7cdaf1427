/*
 * Shows a red outline of the raster region inside a frame, scaled to this image's size and
 * rendered into a bitmap that becomes Source. Setting Content to a non-null view model triggers
 * Update, the only redraw path here, so a later resize leaves the old bitmap in place. Update
 * clears Source when the frame is not a preview or when the raster covers the whole frame.
 */
namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    using AlbeDor.ViewModel.Controls;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class RasterMaskImage : Image
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register
            (nameof(Content)
             , typeof(CustomImageVM)
             , typeof(RasterMaskImage)
             , new FrameworkPropertyMetadata(null, OnContentChanged));


        /// <summary>
        /// Captured once at construction; GetDPI falls back to 96 when no presentation source is
        /// available yet.
        /// </summary>
        private readonly double _dpiX;
        private readonly double _dpiY;

        private Rect _rect;
        public RasterMaskImage()
        {
            (_dpiX, _dpiY) = GetDPI();
        }
        public CustomImageVM Content
        {
            get => (CustomImageVM)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
        
        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RasterMaskImage c && e.NewValue != null)
            {
                c.Update();
            }
        }

        private void Update() 
        {
            // Size priority is an explicit nonzero Height or Width, then ActualHeight or
            // ActualWidth, then DesiredSize; a zero result leaves Source unchanged.
            double height = !double.IsNaN(this.Height) && this.Height != 0 ? this.Height : this.ActualHeight != 0 ? this.ActualHeight : this.DesiredSize.Height;
            double width = !double.IsNaN(this.Width) && this.Width != 0 ? this.Width : this.ActualWidth != 0 ? this.ActualWidth : this.DesiredSize.Width;

            if(height == 0 || width == 0)
            {
                return;
            }

            var frame = Content.Frame;

            if(!frame.IsPreview)
            {
                this.Source = null;
                return;
            }

            if (frame.Width == frame.RasterWidth && frame.Height == frame.RasterHeight)
            {
                this.Source = null;
                return;
            }

            // Separate horizontal and vertical scales map frame pixels to control units. Example:
            // a 4000-wide frame in a 400-wide control gives k 0.1, so an OffsetX of 1000 maps to x
            // 100.
            var k = width / frame.Width;
            var kh = height / frame.Height;

            double x = frame.OffsetX * k;
            double y = frame.OffsetY * kh;

            double w = frame.RasterWidth * k;
            double h = frame.RasterHeight * kh;

            var rect = new Rect(x, y, w, h);
            _rect = rect;

            var drawingVisual = new DrawingVisual();

            // The pen width follows the frame width, not the scaled size: a 4000-wide frame gives
            // a 10-unit pen.
            var pen = new Pen(System.Windows.Media.Brushes.Red, frame.Width / 400f);
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawRectangle(null, pen, rect);
            }

            // The bitmap's pixel size is the control size truncated to int, at the captured DPI.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)width, (int)height, _dpiX, _dpiY, PixelFormats.Default);
            bmp.Render(drawingVisual);
            var wb = new WriteableBitmap(bmp);

            this.Source = wb;

        }
        private (double x,double y)GetDPI()
        {
            PresentationSource source = PresentationSource.FromVisual(this);

            double dpiX = 96.0;
            double dpiY = 96.0;

            if (source != null && source.CompositionTarget != null)
            {
                dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
            }
            return (dpiX, dpiY);
        }

    }
}
