namespace Talneto.ControlX.Entities.Scenarios.Effects;

using System;
using System.Collections.Generic;
using Utils;
using CompositeColors;

/// <summary>
/// A flame rising from the bottom row of the raster up to Height percent of it. Each column
/// flickers to a height that changes Speed * 4 times a second and blends smoothly in between;
/// Stability 1 lets a column drop to nothing, Stability 10 only by a tenth. With Floating the
/// tongues drift sideways. ColorList runs from the flame's base (first) to its tip (last); above
/// the flame the raster is black.
/// </summary>
public class FlameEffect : Effect
{
    private const float FLICKER_MS = 250f;

    public int Height { get; set; }

    public int Speed { get; set; }

    public int Stability { get; set; }

    public bool Floating { get; set; }

    public List<CompositeColor> ColorList { get; set; }

    public FlameEffect()
    {
        Height = 100;
        Speed = 1;
        Stability = 1;
        ColorList = [];
    }

    protected override bool DoGetFrame(long tick, out ScenarioFrame frame, float riseOrFadeLevel)
    {
        frame = GetScenarioFrame();
        if (frame is null)
            return false;

        var h = RasterHeight;
        var maxHeight = Height / 100f * h;
        var step = tick * Speed / FLICKER_MS;
        var drift = Floating ? step * 0.5f : 0f;
        var level = GetLevelByRiseAndFade(tick) * riseOrFadeLevel;

        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                var flicker = Noise(point.X + drift, step) / Math.Max(Stability, 1);
                var flameHeight = maxHeight * (1f - flicker);
                // Distance of the row's middle from the bottom edge, as a share of the flame.
                var rel = (h - point.Y - 0.5f) / flameHeight;
                var color = rel >= 0f && rel < 1f ? GetColor(rel) : CompositeColor.BlackColor;
                if (!LCMath.NearEqual(level, 1f))
                    color.Multiply(level);
                colors[i++] = color;
            }
        }

        return true;
    }

    /// <summary>
    /// Value noise from 0 to 1 over columns and flicker steps, smooth in both.
    /// </summary>
    private float Noise(float column, float step)
    {
        var x0 = (int)MathF.Floor(column);
        var s0 = (long)MathF.Floor(step);
        var fx = Smooth(column - x0);
        var fs = Smooth(step - s0);
        var a = Lerp(Value(x0, s0), Value(x0 + 1, s0), fx);
        var b = Lerp(Value(x0, s0 + 1), Value(x0 + 1, s0 + 1), fx);
        return Lerp(a, b, fs);
    }

    private float Value(int column, long step) => (LCRandom.Hash(Id, column, step) & 0xFFFF) / 65536f;

    private static float Smooth(float t) => t * t * (3f - 2f * t);

    private static float Lerp(float a, float b, float t) => a + (b - a) * t;

    private CompositeColor GetColor(float rel)
    {
        var count = ColorList.Count;
        if (count == 0)
            return CompositeColor.BlackColor;
        if (count == 1)
            return ColorList[0];

        var scaled = rel * (count - 1);
        var index = (int)scaled;
        return CompositeColor.Lerp(ColorList[index], ColorList[index + 1], scaled - index);
    }
}
