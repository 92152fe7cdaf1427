/*
 * Fills each frame with one color that blends linearly between consecutive ColorStack entries,
 * wrapping from the last entry back to the first, scaled by the rise/fade level. A higher Speed
 * fits more color segments into Duration.
 */
using Talneto.ControlX.Entities.CompositeColors;
using System;
using System.Collections.Generic;

namespace Talneto.ControlX.Entities.Scenarios.Effects;

/// <summary>
/// Плавный переменный цвет
/// </summary>
public class TransitionEffect : Effect
{
    #region Поля


    private List<CompositeColor> _colorStack;
    private int _speed;
    private int _repeat;

    #endregion

    #region Свойства

    public List<CompositeColor> ColorStack
    {
        get { return _colorStack; }
        set
        {
            if (_colorStack != value)
            {
                _colorStack = value;

            }
        }
    }

    public int Speed
    {
        get { return _speed; }
        set
        {
            if (_speed != value)
            {
                _speed = value;

            }
        }
    }


    public int Repeat
    {
        get { return _repeat; }
        set
        {
            if (_repeat != value)
            {
                _repeat = value;

            }
        }
    }

    #endregion

    #region Инициализация
    public TransitionEffect() : base()
    {
        _speed = 1;
        _repeat = 1;
        _colorStack = [CompositeColor.RedColor, CompositeColor.BlueColor];
    }
    #endregion

    #region Методы

    protected override bool DoGetFrame(long tick, out ScenarioFrame frame, float riseFadeLevel)
    {
        frame = GetScenarioFrame();
        if (frame == null)
        {
            return false;
        }

        var color = this.GetColor(tick);

        // The effect's own rise/fade level at this tick is multiplied by the caller's level, so
        // the color is scaled by both.
        float level = GetLevelByRiseAndFade(tick) * riseFadeLevel;
        frame.FillByColor(color * level);
        return true;

    }

    private CompositeColor GetColor(long tick)
    {
        int count = this.ColorStack.Count;
        // An empty stack gives black, and a single color is returned as is, with no blending.
        switch (count)
        {
            case 0:
                return CompositeColor.BlackColor;

            case 1:
                return this.ColorStack[0];
            default:
                // Duration is split into count * Speed - 1 segments of offset ticks, each at least
                // 1 tick long. For example, with 3 colors, Speed 2 and Duration 1000, offset is
                // 200. Tick 1100 then falls in segment 5, so the start index is 2 and the end
                // index wraps to 0. It sits 100 ticks into that segment, which is halfway.
                int lastColorIndex = Math.Max(1, count * this.Speed - 1);
                long offset = Math.Max(1L, this.Duration / lastColorIndex);
                int startColorIndex = (int)(tick / offset) % count;
                int endColorIndex = startColorIndex + 1;
                if (endColorIndex > count - 1)
                {
                    endColorIndex = 0;
                }
                var ticksInSegment = (tick % offset);

                return CompositeColor.Lerp(this.ColorStack[startColorIndex], this.ColorStack[endColorIndex], ticksInSegment / (float)offset);
        }

    }

    #endregion
}
