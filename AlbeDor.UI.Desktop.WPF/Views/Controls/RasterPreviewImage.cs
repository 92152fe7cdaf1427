/*
 * Renders a pixel preview of a frame into a WriteableBitmap that serves as this Image's source. A
 * redraw runs whenever Content gets a non-null value or the render size changes, and only while
 * the control is visible. When IsNotEffect is true, colors come from the Raster's rotated lamp
 * projections, matched against the frame's lamp color map. Otherwise they come from the frame's
 * canvas bytes or its per-pixel color dictionary, and an opacity mask dims everything outside the
 * frame's raster region. Every path fills one shared BGR byte buffer and pushes it through
 * WritePixels, which recreates the bitmap only when the size changes.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Nondrawable;
using JetBrains.Annotations;
using AlbeDor.ViewModel.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls;

public class RasterPreviewImage : Image
{
    /// <summary>
    /// Selects the drawing path in Update and defaults to true; changing it alone does not trigger
    /// a redraw.
    /// </summary>
    public static readonly DependencyProperty IsNotEffectProperty =
        DependencyProperty.Register(nameof(IsNotEffect), typeof(bool), typeof(RasterPreviewImage), new FrameworkPropertyMetadata(true));

    public bool IsNotEffect
    {
        get { return (bool)GetValue(IsNotEffectProperty); }
        set { SetValue(IsNotEffectProperty, value); }
    }


    public static readonly DependencyProperty RasterProperty =
        DependencyProperty.Register(nameof(Raster), typeof(Raster), typeof(RasterPreviewImage), new FrameworkPropertyMetadata(null));

    [CanBeNull]
    public Raster Raster
    {
        get => (Raster)GetValue(RasterProperty);
        set => SetValue(RasterProperty, value);
    }

    /// <summary>
    /// Read once in the constructor and used for every bitmap that WritePixels creates.
    /// </summary>
    private readonly double _dpiX;
    private readonly double _dpiY;
    private WriteableBitmap? _canvasWb;
    /// <summary>
    /// Size of the current bitmap; it is reset to zero after a zero-sized write, so the next
    /// non-zero size always recreates the bitmap.
    /// </summary>
    private int _width;
    private int _height;
    /// <summary>
    /// Shared Bgr24 pixel buffer with 3 bytes per pixel in row-major order; it may temporarily be
    /// the frame's own CanvasBytes array.
    /// </summary>
    private byte[] _buffer = Array.Empty<byte>();
    /// <summary>
    /// Last render size; it stays Size.Empty until the first size change, and while it is empty the
    /// opacity mask stays off.
    /// </summary>
    private Size _previewBitmapSize = Size.Empty;
    /// <summary>
    /// Full and raster rectangles from the last mask calculation, both stored unscaled, so an
    /// unchanged layout skips rebuilding the mask.
    /// </summary>
    private Rect _prevFullRect = new(0.0, 0.0, 0.0, 0.0);
    private Rect _prevOverRect = new(0.0, 0.0, 0.0, 0.0);
    /// <summary>
    /// The brush, the group and the two rectangle drawings are built once in InitOpacity;
    /// afterwards only the rectangle geometries change.
    /// </summary>
    private readonly DrawingBrush _drawingBrush = new DrawingBrush();
    private readonly DrawingGroup _drawingGroup = new DrawingGroup();
    private readonly GeometryDrawing _fullDrawing = new GeometryDrawing();
    private readonly GeometryDrawing _overDrawing = new GeometryDrawing();
    private readonly RectangleGeometry _fullRectangle = new RectangleGeometry() { Rect = Rect.Empty };
    private readonly RectangleGeometry _overRectangle = new RectangleGeometry() { Rect = Rect.Empty };

    public static readonly DependencyProperty ContentProperty =
        DependencyProperty.Register(nameof(Content), typeof(CustomImageVM), typeof(RasterPreviewImage), 
            new FrameworkPropertyMetadata(null, OnContentChanged));

    public CustomImageVM Content
    {
        get => (CustomImageVM)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    /// <summary>
    /// Null values are ignored, so clearing Content leaves the last image on screen.
    /// </summary>
    private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is RasterPreviewImage img && e.NewValue is not null)
        {
            img.Update();
        }
    }
    
    /// <summary>
    /// At construction the control has no presentation source yet, so GetDPI returns its 96
    /// fallback.
    /// </summary>
    public RasterPreviewImage()
    {
        (_dpiX, _dpiY) = GetDPI();
        InitOpacity();
    }

    ~RasterPreviewImage()
    {
        _buffer = null!;
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);

        // Stored before Update so that CalculateOpacityBrush scales the mask to the new size.
        _previewBitmapSize = sizeInfo.NewSize;

        Update();
    }

    private void Update()
    {
        if (!IsVisible)
        {
            return;
        }

        // Zeroes the old image first, so any pixel that the path below does not write stays black.
        ClearPixels();

        if (IsNotEffect)
        {
            ClearOpacity();
            UpdateFromScenarioFrame();
            return;
        }

        CalculateOpacityBrush();
        UpdateFromCanvas();
    }

    /// <summary>
    /// Only alpha matters in an opacity mask. The full rectangle has alpha 0x40 (64 of 255), so the
    /// image there shows at about a quarter strength. The opaque over rectangle drawn on top leaves
    /// the raster region fully visible. Stretch None with top-left alignment keeps geometry
    /// coordinates equal to control coordinates, because the full rectangle starts at the origin.
    /// </summary>
    private void InitOpacity()
    {
        _previewBitmapSize = Size.Empty;
        _prevFullRect = Rect.Empty;
        _prevOverRect = Rect.Empty;
        _drawingBrush.Stretch = Stretch.None;
        _drawingBrush.AlignmentX = AlignmentX.Left;
        _drawingBrush.AlignmentY = AlignmentY.Top;
        var halfTransparentBlackBrush = new SolidColorBrush(Color.FromArgb(0x40, 0x00, 0x00, 0x00));
        halfTransparentBlackBrush.Freeze();
        _fullDrawing.Brush = halfTransparentBlackBrush;
        _fullDrawing.Geometry = _fullRectangle;
        _overDrawing.Brush = Brushes.Black;
        _overDrawing.Geometry = _overRectangle;
        _drawingGroup.Children = new DrawingCollection() { _fullDrawing, _overDrawing };
        _drawingBrush.Drawing = _drawingGroup;
    }
    
    private void ClearOpacity()
    {
        OpacityMask = null;
    }

    /// <summary>
    /// Leaves the current mask unchanged when Content or its Frame is null.
    /// </summary>
    private void CalculateOpacityBrush()
    {
        if (Content?.Frame is { } frame)
        {
            // No mask is needed when the raster covers the whole frame, when a raster dimension is
            // zero, or before any render size is known.
            if (((frame.Height == frame.RasterHeight && frame.Width == frame.RasterWidth)
                || frame.RasterHeight == 0 || frame.RasterWidth == 0)
                || _previewBitmapSize.IsEmpty)
            {
                ClearOpacity();

                return;
            }

            var fullRect = new Rect(0.0, 0.0, _previewBitmapSize.Width, _previewBitmapSize.Height);
            var overRect = new Rect(frame.OffsetX, frame.OffsetY, frame.RasterWidth, frame.RasterHeight);

            // The check runs before scaling, so both caches hold unscaled rectangles; the mask
            // must also still be set, since ClearOpacity may have removed it.
            if (fullRect.Equals(_prevFullRect) && overRect.Equals(_prevOverRect) && OpacityMask is not null)
            {
                return;
            }

            _prevFullRect = fullRect;
            _prevOverRect = overRect;

            // Maps frame units to control units. For a 200x100 frame shown at 400x200 both scales
            // are 2, so a raster at (10, 20) of size 50x30 becomes (20, 40, 100, 60); Rect.Scale
            // scales both position and size.
            double scaleX = _previewBitmapSize.Width / frame.Width;
            double scaleY = _previewBitmapSize.Height / frame.Height;

            overRect.Scale(scaleX, scaleY);

            // The brush shares these geometries, so setting them updates a mask that is already
            // attached.
            _fullRectangle.Rect = fullRect;
            _overRectangle.Rect = overRect;

            if (OpacityMask is null)
            {
                OpacityMask = _drawingBrush;
            }
        }
    }

    private void UpdateFromScenarioFrame()
    {
        // Both the raster and the frame's lamp color map are required; without them the cleared
        // image stays.
        if (Raster is null || Content?.Frame?.LampColorsMap is null)
        {
            return;
        }

        var raster = Raster;
        var frame = Content.Frame;
        int width = raster.RotatedWidth;
        int height = raster.RotatedHeight;
        // The rotated dimensions fix both the buffer size and the bitmap size; the buffer is
        // reallocated only when the byte count changes.
        int len = width * height * 3;

        if (_buffer?.Length != len)
        {
            _buffer = new byte[len];
        }

        
        Dictionary<int, CompositeColor[]> lampColorsRGB = frame.LampColorsMap;

        foreach (var lampProjection in raster.RotatedProjectionMapping)
        {
            if (lampColorsRGB.TryGetValue(lampProjection.LampId, out var colors))
            {
                // Colors are matched to a lamp's points by position: the i-th point gets the i-th
                // color, and points beyond the end of the color array stay black.
                int i = 0;

                foreach (var pixelCoord in lampProjection.Points)
                {
                    if (i < colors.Length)
                    {
                        var color = (colors[i++]).CalculateResultColor();
                        // Row-major index with 3 bytes per pixel: point (3, 2) in a 10-pixel-wide
                        // raster starts at (3 + 2*10) * 3 = 69. Bytes are written in B, G, R order
                        // to match Bgr24.
                        int pixelIndex = (pixelCoord.X + pixelCoord.Y * width) * 3;
                        _buffer[pixelIndex] = color.B;
                        _buffer[pixelIndex + 1] = color.G;
                        _buffer[pixelIndex + 2] = color.R;
                    }
                }
            }
        }

        WritePixels(width, height);
    }

    private void UpdateFromCanvas()
    {
        var frame = Content?.Frame;

        if (frame is null)
        {
            return;
        }

        if (frame.CanvasBytes is null)
        {
            return;
        }

        // Non-empty canvas bytes are a ready-made image but are shown only for preview frames;
        // non-preview frames keep the cleared image.
        if (frame.CanvasBytes.Length != 0)
        {
            if (frame.IsPreview)
            {
                // The frame's array is used directly; WritePixels draws it only if its length
                // equals Width * Height * 3.
                _buffer = frame.CanvasBytes;
                WritePixels(frame.Width, frame.Height);
            }
        }
        else
        {
            // A zero raster dimension falls back to the frame's own size.
            var width = frame.RasterWidth == 0 ? frame.Width : frame.RasterWidth;
            var height = frame.RasterHeight == 0 ? frame.Height : frame.RasterHeight;
            int len = width * height * 3;

            if (_buffer?.Length != len)
            {
                _buffer = new byte[len];
            }

            foreach (var (key, value) in frame.Colors)
            {
                var (pixelCoord, color) = (key, value);
                var resultColor = color.CalculateResultColor();
                // Uses the same indexing and B, G, R order as the lamp path, with this path's
                // width.
                int pixelIndex = (pixelCoord.X + pixelCoord.Y * width) * 3;
                _buffer[pixelIndex] = resultColor.B;
                _buffer[pixelIndex + 1] = resultColor.G;
                _buffer[pixelIndex + 2] = resultColor.R;
            }

            WritePixels(width, height);
        }
    }

    private void ClearPixels()
    {
        // Replaces the buffer with a zeroed one of the same length and writes it across the whole
        // current bitmap, turning it black.
        if (_buffer is not null && _canvasWb is not null && _buffer.Length != 0)
        {
            _buffer = new byte[_buffer.Length];
            _canvasWb.WritePixels(new Int32Rect(0, 0, _canvasWb.PixelWidth, _canvasWb.PixelHeight), _buffer, 3 * _canvasWb.PixelWidth, 0);
        }
    }

    private void WritePixels(int w, int h)
    {
        // A zero dimension clears the image and resets the cached size, so the next non-zero write
        // builds a fresh bitmap.
        if (w == 0 || h == 0)
        {
            _width = 0;
            _height = 0;
            Source = null;
            return;
        }

        // The bitmap is recreated and assigned as Source only on a size change; otherwise the
        // existing one is overwritten in place.
        if (_width != w || _height != h)
        {
            _width = w;
            _height = h;
            _canvasWb = new WriteableBitmap(_width, _height, _dpiX, _dpiY, PixelFormats.Bgr24, null);
            Source = _canvasWb;
        }

        // A buffer whose length does not match the size is not written, so the bitmap keeps its
        // previous content, or stays blank if it was just created.
        if ((_width * _height * 3) != _buffer.Length)
        {
            return;
        }

        // The stride is 3 * w bytes per row for Bgr24.
        _canvasWb!.WritePixels(new Int32Rect(0, 0, w, h), _buffer, 3 * w, 0);
    }

    private (double dpiX, double dpiY) GetDPI()
    {
        var source = PresentationSource.FromVisual(this);
        var dpiX = 96.0;
        var dpiY = 96.0;

        if (source?.CompositionTarget is not null)
        {
            // M11 and M22 of the device transform are the horizontal and vertical scale factors;
            // for example, 1.5 at 150% scaling gives 144 DPI.
            dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
            dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
        }

        return (dpiX, dpiY);
    }

}
