/*
 * Lets the user pick a two-dimensional value between Min and Max by moving a thumb over a canvas.
 * A click or drag gives the pixel for the thumb's centre. SetThumbPosition converts it to units
 * through per-axis scales and writes X and Y, whose handlers rebuild Value, and the Value handler
 * moves the thumb onto that point. OnSizeChanged sizes the canvas from the Min–Max range and
 * recomputes the scales, and it reads the thumb that OnApplyTemplate must have found first.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using System;
using System.Numerics;

namespace AlbeDor.ShaderEditor.Views.Controls;


[TemplatePart(Name = "PART_Thumb" , Type = typeof(Thumb))]
[TemplatePart(Name = "PART_Canvas" , Type = typeof(Canvas))]
public class VectorPicker : TemplatedControl
{
    public Vector2 Value
    {
        get { return GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }
    public Vector2 Max
    {
        get { return GetValue(MaxProperty); }
        set { SetValue(MaxProperty, value); }
    }
    public Vector2 Min
    {
        get { return GetValue(MinProperty); }
        set { SetValue(MinProperty, value); }
    }



    /// <summary>
    /// Jumps straight to the pressed point; y grows downward, so Min.Y sits at the top edge.
    /// </summary>
    private void OnCanvasPressed(object sender, PointerPressedEventArgs e)
    {
        double x = e.GetPosition(_canvas).X;
        double y = e.GetPosition(_canvas).Y;
        SetThumbPosition(x, y);

    }

    /// <summary>
    /// Canvas.Left/Top hold the thumb's corner, half a thumb before its centre, so adding half the
    /// size gives the centre pixel, clamped to 0..canvas size. Example: a 20 px thumb at left 65
    /// dragged by +5 gives 70, so dx = 80.
    /// </summary>
    private void Thumb_OnDragDelta(object sender, VectorEventArgs e)
    {
        double hPos = Canvas.GetLeft(_thumb) + e.Vector.X;
        double vPos = Canvas.GetTop(_thumb) + e.Vector.Y;

        double dx = Math.Min(Math.Max(hPos, -_thumbWidth / 2) + _thumbWidth / 2, _canvasWidth);
        double dy = Math.Min(Math.Max(vPos, -_thumbHeight / 2) + _thumbHeight / 2, _canvasHeight);

        SetThumbPosition(dx, dy);
    }

    /// <summary>
    /// The expression reduces to Min + pixel × scale; with Min 0, Max 1 and a 150 px canvas, dx 75
    /// gives 0.5. Setting X fires OnXChanged while Y still holds its old value, so Value briefly
    /// pairs the new X with the old Y.
    /// </summary>
    private void SetThumbPosition(double dx, double dy)
    {
        float x = (float)(_xScale * (dx + Min.X / _xScale));
        float y = (float)(_yScale * (dy + Min.Y / _yScale));
        this.X = x;
        this.Y = y;
        Value = new Vector2(X, Y);
    }

    protected override void OnSizeChanged(SizeChangedEventArgs e)
    {

        base.OnSizeChanged(e);
        // The canvas gets 100 px per unit of range (_multiScale), held between 150 and 400 px:
        // range 1 gives 150 px, range 10 gives 400 px.
        double maxSize = 400;
        double minSize = 150;
        float rangeX = MathF.Abs(Max.X - Min.X);
        float rangeY = MathF.Abs(Max.Y - Min.Y);
        _canvasWidth = Math.Max(minSize, Math.Min(maxSize, rangeX * _multiScale));
        _canvasHeight = Math.Max(minSize, Math.Min(maxSize, rangeY * _multiScale));
        _thumbHeight = _thumb.Bounds.Height;
        _thumbWidth = _thumb.Bounds.Width;
        _canvas.Height = _canvasHeight;
        _canvas.Width = _canvasWidth;
        // Must follow the resize, because the scales divide by the new canvas size.
        Rescale();
        // 从 value 同步到滑块位置
        double left = Math.Min(_canvasWidth, Math.Max(0, (Value.X - Min.X) / _xScale)) - _thumbWidth / 2;
        double top = Math.Min(_canvasHeight, Math.Max(0, (Value.Y - Min.Y) / _yScale)) - _thumbHeight / 2;
        Canvas.SetLeft( _thumb ,left);
        Canvas.SetTop( _thumb , top);
    }



    /// <summary>
    /// Scale is units per pixel. It uses the canvas size last set by OnSizeChanged, so a Min or Max
    /// change alters only the scale.
    /// </summary>
    void Rescale()
    {
        _xScale = Math.Abs(Max.X - Min.X) / _canvasWidth;
        _yScale = Math.Abs(Max.Y - Min.Y) / _canvasHeight;
    }

    static VectorPicker()
    {
        MaxProperty.Changed.AddClassHandler<VectorPicker>(OnMaxChanged);
        MinProperty.Changed.AddClassHandler<VectorPicker>(OnMinChanged);
        XProperty.Changed.AddClassHandler<VectorPicker>(OnXChanged);
        YProperty.Changed.AddClassHandler<VectorPicker>(OnYChanged);
        ValueProperty.Changed.AddClassHandler<VectorPicker>(OnValueChanged);
    }

    private static void OnMinChanged(VectorPicker picker, AvaloniaPropertyChangedEventArgs e)
    { 
        // Copies the bound into XMin/YMin; the thumb is not moved until Value or the size next
        // changes.
        if (e.NewValue is Vector2 min)
        {
            picker.XMin = min.X;
            picker.YMin = min.Y;
            picker.Rescale();
        }
    }

    private static void OnMaxChanged(VectorPicker picker, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.NewValue is Vector2 max)
        {
            picker.XMax = max.X;
            picker.YMax = max.Y;
            picker.Rescale();
        }
    }

    private static void OnValueChanged(VectorPicker picker, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.NewValue is Vector2 v)
        {
            // Skipped until the template supplies the thumb. Subtracting half the thumb size
            // centres it: Value.X 0.5, Min 0, scale 1/150, 20 px thumb gives left 65.
            if (picker._thumb is { })
            {
                Canvas.SetTop(picker._thumb, (v.Y - picker.Min.Y) / picker._yScale - picker._thumbHeight / 2);
                Canvas.SetLeft(picker._thumb, (v.X - picker.Min.X) / picker._xScale - picker._thumbWidth / 2);
            }
        }
    }

    private static void OnYChanged(VectorPicker picker, AvaloniaPropertyChangedEventArgs e)
    {
        // The new Y is combined with the current X, so setting Y alone also moves the thumb
        // through OnValueChanged.
        if (picker._thumb is { })
        {
            if (e.NewValue is float v)
            {
                picker.Value = new Vector2(picker.X, v);
            }
        }
    }

    private static void OnXChanged(VectorPicker picker, AvaloniaPropertyChangedEventArgs e)
    {
        if (picker?._thumb is { })
        {
            if (e.NewValue is float v)
            {
                picker.Value = new Vector2(v, picker.Y);
            }
        }
    }


    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // A template lacking either part fails here rather than later inside the handlers.
        _thumb = e.NameScope.Find<Thumb>("PART_Thumb") ?? throw new NullReferenceException("PART_Thumb");
        _canvas = e.NameScope.Find<Canvas>("PART_Canvas") ?? throw new NullReferenceException("PART_Canvas");
        _thumb.AddHandler(Thumb.DragDeltaEvent, Thumb_OnDragDelta, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        // This listens for the press, so a click on the canvas moves the
        // value to that point immediately.
        _canvas.AddHandler(Canvas.PointerPressedEvent, OnCanvasPressed, RoutingStrategies.Direct | RoutingStrategies.Bubble);
    }

    private double _xScale = 1;
    private double _yScale = 1;
    private double _multiScale = 100;
    /// <summary>
    /// Captured in OnSizeChanged and used to shift Canvas.Left/Top by half, so the thumb's centre
    /// marks the value.
    /// </summary>
    private double _thumbWidth;
    private double _thumbHeight;
    private double _canvasWidth;
    private double _canvasHeight;
    private Canvas _canvas;
    private Thumb _thumb;

    private static readonly StyledProperty<float> XProperty =
        AvaloniaProperty.Register<VectorPicker, float>(nameof(X), 0.5f);

    private static readonly StyledProperty<float> YProperty =
        AvaloniaProperty.Register<VectorPicker, float>(nameof(Y), 0.5f);

    public static readonly StyledProperty<double> XMaxProperty =
        AvaloniaProperty.Register<VectorPicker, double>(nameof(XMax), 1);

    public static readonly StyledProperty<double> YMaxProperty =
        AvaloniaProperty.Register<VectorPicker, double>(nameof(YMax), 1);

    public static readonly StyledProperty<double> XMinProperty =
        AvaloniaProperty.Register<VectorPicker, double>(nameof(XMin), 0);

    public static readonly StyledProperty<double> YMinProperty =
        AvaloniaProperty.Register<VectorPicker, double>(nameof(YMin), 0);
    public static readonly StyledProperty<Vector2> ValueProperty =
      AvaloniaProperty.Register<VectorPicker, Vector2>(nameof(Value), Vector2.Zero);
    public static readonly StyledProperty<Vector2> MaxProperty =
    AvaloniaProperty.Register<VectorPicker, Vector2>(nameof(Max), Vector2.One);
    public static readonly StyledProperty<Vector2> MinProperty =
        AvaloniaProperty.Register<VectorPicker, Vector2>(nameof(Min), Vector2.Zero);


    public float X { get => GetValue(XProperty); set => SetValue(XProperty, value); }
    public float Y { get => GetValue(YProperty); set => SetValue(YProperty, value); }
    public double XMax { get => GetValue(XMaxProperty); set => SetValue(XMaxProperty, value); }
    public double YMax { get => GetValue(YMaxProperty); set => SetValue(YMaxProperty, value); }
    public double XMin { get => GetValue(XMinProperty); set => SetValue(XMinProperty, value); }
    public double YMin { get => GetValue(YMinProperty); set => SetValue(YMinProperty, value); }

}
