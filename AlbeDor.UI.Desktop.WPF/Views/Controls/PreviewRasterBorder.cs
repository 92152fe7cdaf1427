/*
 * Draws a lime outline over a preview image, marking where the frame's raster region lies, scaled
 * from frame units to this canvas's rendered size. A new ContentFrame and a resize both lead to
 * UpdateRasterBorder. That method either positions the single child rectangle or hides it when
 * there is nothing to outline.
 */
using AlbeDor.ViewModel.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Brushes = System.Windows.Media.Brushes;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public class PreviewRasterBorder : Canvas {
    public CustomImageVM ContentFrame {
        get => (CustomImageVM)GetValue(ContentFrameProperty);
        set => SetValue(ContentFrameProperty, value);
    }
    public static readonly DependencyProperty ContentFrameProperty
        = DependencyProperty.Register(nameof(ContentFrame), typeof(CustomImageVM),
            typeof(PreviewRasterBorder), new PropertyMetadata(null, OnContentFrameChanged)
            );
    private const int BorderThickness = 1;
    private readonly System.Windows.Shapes.Rectangle _rectangle;
    private readonly System.Windows.Media.SolidColorBrush Brush = System.Windows.Media.Brushes.Lime;
    /// <summary>
    /// This stays Empty until the first render size change, and the outline stays hidden until
    /// then.
    /// </summary>
    private Size _size = Size.Empty;
    private Rect _prevRect = Rect.Empty;
    public PreviewRasterBorder() {
        // The outline starts hidden at 1×1 with a transparent fill, so only the stroke shows once
        // it is sized.
        _rectangle = new System.Windows.Shapes.Rectangle() {
            Height = BorderThickness,
            Width = BorderThickness,
            Stroke = Brush,
            StrokeThickness = BorderThickness,
            Fill = Brushes.Transparent,
            Visibility = Visibility.Hidden,
        };
        Children.Add(_rectangle);
    }
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
        base.OnRenderSizeChanged(sizeInfo);
        _size = sizeInfo.NewSize;
        UpdateRasterBorder(ContentFrame);
    }
    static void OnContentFrameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        (d as PreviewRasterBorder)?.UpdateRasterBorder(e.NewValue as CustomImageVM);
    }

    void UpdateRasterBorder(CustomImageVM customImageVM) {
        var frame = customImageVM?.Frame;
        // Width and Height must be nonzero because they are the divisors in the scale factors
        // below.
        if (frame is { IsPreview: true, Width: not 0, Height: not 0 } && !_size.IsEmpty) {
            var rect = new Rect(frame.OffsetX, frame.OffsetY, frame.RasterWidth, frame.RasterHeight);
            _prevRect = rect;
            // Example: a 400×300 canvas over an 800×600 frame gives scales of 0.5 and 0.5. Offset
            // (100,50) with a 200×100 raster then becomes (50,25,100,50). Inflating by the
            // thickness gives (49,24,102,52), so the stroke sits just outside the region.
            var scaleWidth = _size.Width / frame.Width;
            var scaleHeight = _size.Height / frame.Height;
            rect.Scale(scaleWidth, scaleHeight);
            rect.Inflate(BorderThickness, BorderThickness);
            _rectangle.Width = rect.Width;
            _rectangle.Height = rect.Height;
            SetLeft(_rectangle, rect.X);
            SetTop(_rectangle, rect.Y);
            _rectangle.Visibility = Visibility.Visible;

        } else {
            _rectangle.Visibility = Visibility.Hidden;
        }
    }
}
