/*
 * Draws a cyclic fill animation. For each frame the tick becomes a cycle index and a progress
 * fraction, and the routine chosen by FillStyle moves a boundary across the raster. Each projected
 * lamp point is blended between the current fill color and BackgroundColor. Property setters
 * refresh cached state (inward flag, clockwise flag, per-cycle angle table, drawn color) only when
 * the value actually changes. The constructor runs all four updaters once, so the cache is valid
 * before the first frame; the shape routines read only those caches plus Repeat, BlurFactor and
 * the raster size.
 */
namespace Talneto.ControlX.Entities.Scenarios.Effects;

using System;
using Utils;
using CompositeColors;
using Rasters;
using Talneto.ControlX.Entities.Scenarios.Effects.Enums;
using Talneto.ControlX.Entities.Scenarios;

/// <summary>
/// Cyclic effect whose frames depend on the tick, FillStyle and the cached direction, angle and
/// color state kept below.
/// </summary>
public class Fill
    : BaseCyclicEffect
{
    private InOutDirection _direction;
    public InOutDirection Direction
    {
        get => _direction;
        set
        {
            // Skipping equal values also means that reassigning Random does not pick a new
            // direction.
            if (_direction == value)
                return;
            _direction = value;
            // With Direction set to Random this picks a new inward or outward choice on each real
            // change.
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
            // With Rotation set to Random this picks a new clockwise choice on each real change.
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
            // Slot 0 of the per-cycle angle table holds Angle, so the table is rebuilt here.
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
            // Turning random angles on builds the table; turning them off keeps the old table,
            // which is then not read.
            UpdateCompositeAngle();
        }
    }

    public CompositeColor BackgroundColor { get; set; }

    private CompositeColor _compColor;

    public CompositeColor CompColor
    {
        get => _compColor;
        set
        {
            if (_compColor == value)
                return;
            _compColor = value;
            // With IsRandomColor set, any change of CompColor picks a new random color instead.
            UpdateCompositeColor();
        }
    }

    /// <summary>
    /// Angle for each cycle, indexed by period, with one slot per cycle counted from Repeat when
    /// last built. It is read only when Repeat &gt; 1 and IsRandomAngle is set.
    /// </summary>
    private float[] _fillAngles;

    private bool _isRandomColor;

    public bool IsRandomColor
    {
        get => _isRandomColor;
        set
        {
            if (_isRandomColor == value)
                return;
            _isRandomColor = value;
            UpdateCompositeColor();
        }
    }

    /// <summary>
    /// Color actually drawn. A random color is chosen once per updater call, not once per cycle.
    /// </summary>
    private CompositeColor _currCompositeColor;

    private int _compositeAngle;
    /// <summary>
    /// True when the shape sweeps inward, or the boundary travels toward the center; each routine
    /// flips its zone test or its progress on this flag.
    /// </summary>
    private bool _isInside;
    private bool _isClockwise;

    public FillStyles FillStyle { get; set; }
    public int BlurFactor { get; set; }
    public bool IsRevertEven { get; set; }

    /// <summary>
    /// The defaults must be assigned before the updaters run, because the updaters read them.
    /// </summary>
    public Fill()
    {
        _compColor = CompositeColor.RedColor;
        BackgroundColor = CompositeColor.BlackColor;
        _fillAngles = Array.Empty<float>();
        UpdateIsInside();
        UpdateCompositeClockwise();
        UpdateCompositeAngle();
        UpdateCompositeColor();
    }

    protected override bool DoGetFrame(
        long tick,
        out ScenarioFrame frame,
        float riseOrFadeLevel)
    {
        frame = GetScenarioFrame();
        if (frame is null)
            return false;

        // The epsilon keeps an exact cycle end inside the cycle that just ended. Example: tick
        // 500, Repeat 2, Duration 1000 gives 0.999999, so period is 0 and percent is nearly 1, not
        // period 1 at 0.
        var cyclePercent = (float)(tick * Repeat) / Duration - 1e-6f;
        var period = (int)cyclePercent;
        var percent = cyclePercent - period;
        // At tick 0 the value is -1e-6; the int cast truncates toward zero to period 0, and the
        // clamp lifts percent to 0.
        percent = LCMath.Clamped(percent, 0f, 1f);
        // Product of this cycle's rise/fade, the effect-wide rise/fade and the caller's level.
        var level = GetCycleRiseOrFadeLevel(tick) * GetLevelByRiseAndFade(tick) * riseOrFadeLevel;

        // A FillStyle not listed here leaves the frame's colors untouched but still reports a
        // frame.
        switch (FillStyle)
        {
            case FillStyles.OneSide:
                OneSide(frame, percent, period, level);
                break;
            case FillStyles.TwoSides:
                TwoSides(frame, percent, period, level);
                break;
            case FillStyles.Rect:
                Rect(frame, percent, period, level);
                break;
            case FillStyles.Rhombus:
                Rhombus(frame, percent, period, level);
                break;
            case FillStyles.Circle:
                Circle(frame, percent, period, level);
                break;
            case FillStyles.Fan:
                Fan(frame, percent, period, level);
                break;
        }

        return true;
    }

    /// <summary>
    /// When the condition holds the blend starts from the fill color and moves toward the
    /// background by percent; otherwise it runs the other way. Callers pass a blur fraction as
    /// percent, so 0 gives the pure starting color.
    /// </summary>
    void SetColor(ref CompositeColor color, bool condition, float percent, float level)
    {
        if (condition)
            CompositeColor.Lerp(ref color, _currCompositeColor, BackgroundColor, percent);
        else
            CompositeColor.Lerp(ref color, BackgroundColor, _currCompositeColor, percent);
        // Scaling is skipped when level is about 1, which spares work for fully visible frames.
        if (!LCMath.NearEqual(level, 1f))
            color.Multiply(level);
    }

    void OneSide(
        ScenarioFrame frame,
        float percent,
        int period,
        float level)
    {
        var w = RasterWidth;
        var h = RasterHeight;
        // Odd periods (the 2nd, 4th and so on) play backwards when IsRevertEven is set.
        var revert = period % 2 == 1 && IsRevertEven;
        if (revert)
            percent = 1f - percent;
        float angle = _compositeAngle;
        if (Repeat > 1 && IsRandomAngle)
            angle = revert ? _fillAngles[period - 1] : _fillAngles[period];
        // Only a negative angle yields a negative remainder; it matches no quadrant below and
        // falls through to add = 1.
        angle = (angle + 90) % 360;
        var cosa = MathF.Cos(- LCMath.ToRadians(angle));
        var sina = MathF.Sin(- LCMath.ToRadians(angle));
        var halfW = w / 2;
        var halfH = h / 2;

        // add sets the sweep span from the raster's width and height for the quadrant. Example: w
        // = 10 and h = 0 after rotation with BlurFactor 2 gives add = -11, so position runs from
        // -7.5 to 5.5.
        float add;
        if (angle >= 0 && angle < 90)
            add = -cosa * w + sina * h - 1;
        else if (angle >= 90 && angle < 180)
            add = cosa * w + sina * h - 1;
        else if (angle >= 180 && angle < 270)
            add = cosa * w - sina * h;
        else if (angle >= 270 && angle < 360)
            add = -cosa * w - sina * h;
        else
            add = 1f;
        var left = add / 2 - BlurFactor;
        var right = -add / 2;
        var position = left + percent * (right - left);
        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                float position2;
                // Signed offset of the point from the moving line along the sweep direction;
                // points at or past the line get the first blend.
                position2 = cosa * (halfW - point.X) - sina * (halfH - point.Y) - position;
                var pr = 1f;
                // pr rises from 0 at the line to 1 at BlurFactor units past it. With BlurFactor 0
                // it stays 1, giving a hard edge.
                if (position2 >= 0 && BlurFactor > 0)
                {
                    pr = position2 / BlurFactor;
                    pr = pr <= 1f ? pr : 1f;
                }
                SetColor(
                    ref colors[i++],
                    position2 >= 0,
                    pr,
                    level);
            }
        }
    }

    void TwoSides(
        ScenarioFrame frame,
        float percent,
        int period,
        float level)
    {
        var revert = period % 2 == 1 && IsRevertEven;
        if (revert)
            percent = 1f - percent;
        float angle = _compositeAngle;
        if (Repeat > 1 && IsRandomAngle)
            angle = revert ? _fillAngles[period - 1] : _fillAngles[period];
        angle = (angle + 90) % 360;
        var w = RasterWidth;
        var h = RasterHeight;
        var cosa = MathF.Cos(-LCMath.ToRadians(angle));
        var sina = MathF.Sin(-LCMath.ToRadians(angle));
        float add;
        if (angle >= 0 && angle < 90)
            add = -cosa * w + sina * h - 1;
        else if (angle >= 90 && angle < 180)
            add = cosa * w + sina * h - 1;
        else if (angle >= 180 && angle < 270)
            add = cosa * w - sina * h;
        else if (angle >= 270 && angle < 360)
            add = -cosa * w - sina * h;
        else
            add = 1f;
        var left = add / 2 - BlurFactor;
        var right = 0f;
        // The outward direction swaps the endpoints, so position runs from 0 out to the span
        // limit.
        if (!_isInside)
        {
            right = left;
            left = 0f;
        }
        var position = left + percent * (right - left);
        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                var pr = 0f;
                // left2 and right2 are the point's offsets from two lines placed symmetrically
                // about the raster center, since the second expression mirrors the point through
                // the center. pr is nonzero only when both offsets are positive.
                var left2 = cosa * ((w - point.X * 2) * 0.5f) - sina * ((h - point.Y * 2) * 0.5f) - position;
                var right2 = cosa * ((w - (w - point.X) * 2) * 0.5f) - sina * ((h - (h - point.Y) * 2) * 0.5f) - position;
                // Adding 0.01 keeps the division finite when BlurFactor is 0.
                float left3 = left2 / (BlurFactor + 0.01f);
                left3 = left3 <= 1f ? left3 : 1f;
                float right3 = right2 / (BlurFactor + 0.01f);
                right3 = right3 <= 1f ? right3 : 1f;
                if (left2 >= 0 && right2 > 0)
                    pr = MathF.Min(left3, right3);
                SetColor(
                    ref colors[i++],
                    (left2 >= 0 || right2 > 0) ^
                        !_isInside,
                    pr,
                    level);
            }
        }
    }

    void Rect(
        ScenarioFrame frame,
        float percent,
        int period,
        float level)
    {
        var revert = period % 2 == 1 && IsRevertEven;
        if (revert)
            percent = 1f - percent;
        var w = RasterWidth;
        var h = RasterHeight;
        // Enlarging the span by BlurFactor + 1 on each side makes the edges cross at percent 1.
        // Example: w = 10 and BlurFactor 2 give w2 = 16. At percent 1, left = 5.9 > right = 4.1,
        // so no point is in the rectangle; at percent 0 the range -2.1..12.1 covers all points.
        var w2 = w + (BlurFactor + 1) * 2;
        var h2 = h + (BlurFactor + 1) * 2;

        // Outward fills grow the rectangle from the center by running the inset backwards.
        percent = _isInside ? percent : 1f - percent;
        var left2 = percent * w2 * 0.5f;
        var right2 = w - percent * w2 * 0.5f;
        var top2 = percent * h2 * 0.5f;
        var bottom2 = h - percent * h2 * 0.5f;

        var blur = BlurFactor + 0.1f;
        var left = left2 - blur;
        var right = right2 + blur;
        var top = top2 - blur;
        var bottom = bottom2 + blur;
        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                var x = point.X;
                var y = point.Y;
                var inRect = x >= left && x <= right && y >= top && y <= bottom;
                var pr = 1f;
                var leftBlur = 1f;
                var rightBlur = 1f;
                var topBlur = 1f;
                var bottomBlur = 1f;
                if (inRect)
                {
                    var dLeft = x - left;
                    var dRight = right - x;
                    var dTop = y - top;
                    var dBottom = bottom - y;
                    if (dBottom < blur)
                        bottomBlur = dBottom / blur;
                    if (dTop < blur)
                        topBlur = dTop / blur;
                    if (dLeft < blur)
                        leftBlur = dLeft / blur;
                    if (dRight < blur)
                        rightBlur = dRight / blur;
                    var minLeftRight = MathF.Min(leftBlur, rightBlur);
                    var minTopBottom = MathF.Min(topBlur, bottomBlur);
                    // Inside the rectangle the blend fraction is the smallest distance to any
                    // edge, relative to blur, so corners fade in both axes.
                    pr = MathF.Min(minLeftRight, minTopBottom);
                }

                SetColor(
                    ref colors[i++],
                    inRect == _isInside,
                    pr,
                    level);
            }
        }
    }

    void Rhombus(
        ScenarioFrame frame,
        float percent,
        int period,
        float level)
    {
        var revert = period % 2 == 1 && IsRevertEven;
        if (revert)
            percent = 1f - percent;
        var w = RasterWidth;
        var h = RasterHeight;
        var halfW = w * 0.5f;
        var halfH = h * 0.5f;
        var blurFactor = BlurFactor + 1f;

        var widthWithBlur = w + blurFactor;
        var heightWithBlur = h + blurFactor;
        var k = heightWithBlur / widthWithBlur;
        // dec runs from 1 to 0 inward and from 0 to 1 outward, and moves the corner point (x2, y2)
        // chosen for the point's quadrant.
        var dec = _isInside ? 1f - percent : percent;
        var dx = k * dec * heightWithBlur;
        var dy = k * dec * widthWithBlur;

        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                var x = point.X;
                var y = point.Y;
                var x2 = x < halfW ? halfW - dx : halfW + dx;
                var y2 = y < halfH ? halfH - dy : halfH + dy;
                var distance = (x - halfW) * (x - halfW) + (y - y2) * (y - halfH);
                var distance2 = (x - halfW) * (x - x2) + (y - y2) * (y - y2);
                // A negative distance3 puts the point in the moving zone. The square root of its
                // magnitude over BlurFactor + 0.1 gives the edge blend, capped at 1.
                var distance3 = distance - distance2;
                var pr = 1f;
                if (distance3 < 0)
                    pr = MathF.Sqrt(-distance3) / (BlurFactor + 0.1f);
                pr = pr < 1f ? pr : 1f;
                SetColor(
                    ref colors[i++],
                    (distance3 < 0) == _isInside,
                    pr,
                    level);
            }
        }
    }

    void Circle(
        ScenarioFrame frame,
        float percent,
        int period,
        float level)
    {
        var revert = period % 2 == 1 && IsRevertEven;
        if (revert)
            percent = 1f - percent;
        var w = RasterWidth;
        var h = RasterHeight;

        // Half the diagonal plus a margin, so the largest radius covers all corners. Example: 8×6
        // with BlurFactor 4 gives 5 + 0.1 + 2 = 7.1.
        var rad = MathF.Sqrt(w * w + h * h) * 0.5f + 0.1f + MathF.Sqrt(BlurFactor);
        // The radius shrinks from rad to 0 inward and grows from 0 outward.
        var r = _isInside ? (1f - percent) * rad : percent * rad;
        var centerX = w * 0.5f;
        var centerY = h * 0.5f;
        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                var x = point.X;
                var y = point.Y;
                var d2 = (x - centerX) * (x - centerX) + (y - centerY) * (y - centerY);
                var d = r * r - d2;
                var pr = 1f;
                var inCircle = true;
                // d > 0 means the point lies strictly within r. inCircle is then false, so the
                // condition is "outside the radius" XOR _isInside.
                if (d > 0)
                {
                    pr = MathF.Sqrt(d) / (BlurFactor + 0.1f);
                    pr = pr < 1f ? pr : 1f;
                    inCircle = false;
                }
                
                SetColor(
                    ref colors[i++],
                    inCircle ^ _isInside,
                    pr,
                    level);
            }
        }
    }

    void Fan(
        ScenarioFrame frame,
        float percent,
        int period,
        float level)
    {
        var revert = period % 2 == 1 && IsRevertEven;
        if (revert)
            percent = 1f - percent;
        // The blur width is BlurFactor percent of a full turn in degrees, so 5 gives 18°.
        var blurAngle = 3.6f * BlurFactor;
        var fullAngle = percent * 360f;
        var blurAddAngle = 0f;
        if (fullAngle < blurAngle)
            blurAddAngle = blurAngle - fullAngle;

        var w = RasterWidth;
        var h = RasterHeight;
        // Early in the cycle the blur term equals fullAngle, so the offset grows smoothly from 0.
        // Example: BlurFactor 5 at percent 0.02 gives 7.4 + 7.2 = 14.6. At percent 1 the offset is
        // 388, above the 360° top of the angle range, so every point is in the zone.
        var offsetAngle = percent * 370f + blurAngle - blurAddAngle;
        float angle = _compositeAngle;
        if (Repeat > 1 && IsRandomAngle)
            angle = revert ? _fillAngles[period - 1] : _fillAngles[period];
        
        var angleRad = LCMath.ToRadians(-angle % 360);
        var cx = w * 0.5f;
        var cy = h * 0.5f;
        // The clockwise choice mirrors the y axis and flips the sign of the mixed terms in the
        // rotation below.
        float xClockwise = 1f;
        float yClockwise = -1f;
        if (_isClockwise)
        {
            xClockwise = -1f;
            yClockwise = 1f;
        }

        foreach (var p in Raster.Projection)
        {
            var i = 0;
            var colors = frame.ColorsByLamp[p.Key].AsSpan();
            foreach (var point in p.Value)
            {
                var x = point.X - cx;
                var y = (point.Y - cy) * yClockwise;
                var x2 = x * MathF.Cos(angleRad) + y * yClockwise * MathF.Sin(angleRad);
                var y2 = (x * xClockwise) * MathF.Sin(angleRad) + y * MathF.Cos(angleRad);
                // Adding 180 moves the point's polar angle into 0..360, and subtracting the offset
                // makes it negative inside the swept sector.
                var atan2 = LCMath.ToDegrees(MathF.Atan2(y2, x2)) + 180f - offsetAngle;
                var blur = 1f;
                if (atan2 < 0)
                {
                    // The blend ramps over blurAngle degrees behind the sweep edge; the +0.1 keeps
                    // the division finite when BlurFactor is 0.
                    blur = MathF.Abs(atan2 / (blurAngle + 0.1f));
                    blur = blur < 1f ? blur : 1f;
                }
                
                var inZone = atan2 < 0.0;
                SetColor(
                    ref colors[i++],
                    inZone == _isInside,
                    blur,
                    level);
            }
        }
    }

    void UpdateCompositeColor()
    {
        // The random color is fixed until the next updater call, not picked again per frame or
        // cycle.
        _currCompositeColor = IsRandomColor
            ? new(
                LCRandom.RandomNextByte(),
                LCRandom.RandomNextByte(),
                LCRandom.RandomNextByte())
            : _compColor;
    }

    void UpdateCompositeAngle()
    {
        if (IsRandomAngle)
        {
            _compositeAngle = _angle;
            // Seeding with Id gives the same angle sequence for the same Id each time the table is
            // rebuilt.
            var random = new Random(Id);
            // The length follows Repeat as it is now; a later change to Repeat does not resize the
            // table here.
            _fillAngles = new float[Repeat];
            for (int i = 0; i < Repeat; i++)
            {
                if (i == 0)
                    _fillAngles[i] = _angle;
                else
                    _fillAngles[i] = random.Next(359);
            }
            return;
        }

        _compositeAngle = _angle;
    }

    void UpdateIsInside()
    {
        // Random makes a fresh draw on each call; a draw below 1 picks inward.
        _isInside =
            Direction == InOutDirection.In ||
            (Direction == InOutDirection.Random &&
            LCRandom.RandomNext(2) < 1);
    }

    void UpdateCompositeClockwise()
    {
        // Random makes a fresh draw on each call; a draw below 1 picks clockwise.
        _isClockwise =
            Rotation == Rotation.Clockwise ||
            (Rotation == Rotation.Random &&
            LCRandom.RandomNext(2) < 1);
    }
}
