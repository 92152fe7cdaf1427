namespace Talneto.ControlX.Entities.Scenarios.Effects;

using System;
using System.Collections.Generic;
using Utils;
using CompositeColors;
using Talneto.ControlX.Entities.Scenarios.Effects.Enums;

/// <summary>
/// Runs the colours of ColorsPalette, blended into each other and repeating, across the raster.
/// FillStyle gives the shape: around the centre (ByBox), along the angle (ByAngle) or by the
/// distance from the centre line at the angle (ByDistance). The palette passes Speed times over
/// Duration; Scale stretches it, so Scale 2 shows half of it across the raster.
/// </summary>
public class GradientEffect : Effect
{
    private InOutDirection _direction;
    public InOutDirection Direction
    {
        get => _direction;
        set
        {
            if (_direction == value)
                return;
            _direction = value;
            UpdateIsInside();
        }
    }

    private Rotation _rotation;
    public Rotation Rotation
    {
        get => _rotation;
        set
        {
            if (_rotation == value)
                return;
            _rotation = value;
            UpdateCompositeClockwise();
        }
    }

    private int _angle;
    public int Angle
    {
        get => _angle;
        set
        {
            if (_angle == value)
                return;
            _angle = value;
            UpdateCompositeAngle();
        }
    }

    private bool _isRandomAngle;
    public bool IsRandomAngle
    {
        get => _isRandomAngle;
        set
        {
            if (_isRandomAngle == value)
                return;
            _isRandomAngle = value;
            UpdateCompositeAngle();
        }
    }

    public FillStyles FillStyle { get; set; }

    public List<CompositeColor> ColorsPalette { get; set; }

    public float Scale { get; set; }

    public int Speed { get; set; }

    private int _compositeAngle;
    private bool _isInside;
    private bool _isClockwise;

    public GradientEffect()
    {
        ColorsPalette = [CompositeColor.RedColor, CompositeColor.BlueColor];
        Scale = 1f;
        Speed = 1;
        UpdateIsInside();
        UpdateCompositeClockwise();
        UpdateCompositeAngle();
    }

    protected override bool DoGetFrame(long tick, out ScenarioFrame frame, float riseOrFadeLevel)
    {
        frame = GetScenarioFrame();
        if (frame is null)
            return false;

        var w = RasterWidth;
        var h = RasterHeight;
        var halfW = w * 0.5f;
        var halfH = h * 0.5f;
        var cosa = MathF.Cos(LCMath.ToRadians(_compositeAngle));
        var sina = MathF.Sin(LCMath.ToRadians(_compositeAngle));
        // The raster's extent along the angle, so ByAngle runs from 0 at one edge to 1 at the other.
        var extent = MathF.Abs(cosa) * w + MathF.Abs(sina) * h;
        if (LCMath.IsZero(extent))
            extent = 1f;

        // Palette passes so far. In (or Clockwise for ByBox) runs the colours towards the centre
        // line, against the angle or clockwise; Out and CounterClockwise the other way.
        var shift = Duration > 0 ? (float)tick * Speed / Duration : 0f;
        var forward = FillStyle == FillStyles.ByBox ? _isClockwise : _isInside;
        if (!forward)
            shift = -shift;
        var level = GetLevelByRiseAndFade(tick) * riseOrFadeLevel;

        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                var dx = point.X - halfW;
                var dy = halfH - point.Y;
                var along = dx * cosa + dy * sina;
                float position;
                switch (FillStyle)
                {
                    case FillStyles.ByBox:
                        position = (LCMath.ToDegrees(MathF.Atan2(dy, dx)) + 360f) % 360f / 360f;
                        break;
                    case FillStyles.ByDistance:
                        position = MathF.Abs(along) / (extent * 0.5f);
                        break;
                    default:
                        position = along / extent + 0.5f;
                        break;
                }

                var color = GetPaletteColor(position / Scale + shift);
                if (!LCMath.NearEqual(level, 1f))
                    color.Multiply(level);
                colors[i++] = color;
            }
        }

        return true;
    }

    /// <summary>
    /// The palette repeats every 1: 0 is the first colour, and each colour blends into the next,
    /// the last one back into the first.
    /// </summary>
    private CompositeColor GetPaletteColor(float position)
    {
        var count = ColorsPalette.Count;
        if (count == 0)
            return CompositeColor.BlackColor;

        var scaled = (position - MathF.Floor(position)) * count;
        var index = (int)scaled % count;
        var next = (index + 1) % count;
        return CompositeColor.Lerp(ColorsPalette[index], ColorsPalette[next], scaled - MathF.Floor(scaled));
    }

    void UpdateCompositeAngle()
    {
        // A random angle is drawn once per assignment and holds for the whole effect.
        _compositeAngle = IsRandomAngle ? LCRandom.RandomNext(360) : _angle;
    }

    void UpdateIsInside()
    {
        _isInside =
            Direction == InOutDirection.In ||
            (Direction == InOutDirection.Random &&
            LCRandom.RandomNext(2) < 1);
    }

    void UpdateCompositeClockwise()
    {
        _isClockwise =
            Rotation == Rotation.Clockwise ||
            (Rotation == Rotation.Random &&
            LCRandom.RandomNext(2) < 1);
    }
}
