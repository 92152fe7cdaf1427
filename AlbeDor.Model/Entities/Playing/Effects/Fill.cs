/*
 * Renders a cyclic fill effect: on each frame a boundary sweeps across the canvas as a straight
 * edge, a mirrored pair of edges, a rectangle, a diamond, a circle or a rotating sector, and each
 * raster point is coloured by blending the fill colour with the background. The public properties
 * carry the SaveLoad attribute. Each setter ignores an unchanged value, refreshes cached derived
 * state, requests a preview update and raises its own event. The cached state (in or out,
 * clockwise, per-repeat angles, current colour) is rebuilt in the constructor and after Load,
 * because the Random choices are rolled at those points and not per frame. TryFillFrame turns
 * ticks into a repeat index and a progress value, then passes both to the method for the chosen
 * style, which writes one colour per raster point into the frame.
 */
using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Interfaces;
using AlbeDor.Mathematics;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    public class Fill : BaseCyclicEffect
    {
        #region 事件

        /// <summary>
        /// 填充样式改变
        /// </summary>
        public event EventHandler? FillStyleChanged;
        /// <summary>
        /// 进出方向改变
        /// </summary>
        public event EventHandler? DirectionChanged;
        /// <summary>
        /// 旋转方向改变
        /// </summary>
        public event EventHandler? RotationChanged;
        /// <summary>
        /// 角度改变
        /// </summary>
        public event EventHandler? AngleChanged;
        /// <summary>
        /// 随机角度改变
        /// </summary>
        public event EventHandler? IsRandomAngleChanged;
        /// <summary>
        /// 背景色改变
        /// </summary>
        public event EventHandler? BackgroundColorChanged;
        /// <summary>
        /// 复合色改变
        /// </summary>
        public event EventHandler? CompColorChanged;
        /// <summary>
        /// 随机颜色改变
        /// </summary>
        public event EventHandler? IsRandomColorChanged;
        /// <summary>
        /// 羽化因子改变
        /// </summary>
        public event EventHandler? BlurFactorChanged;
        /// <summary>
        /// 逆偶数方向执行改变事件
        /// </summary>
        public event EventHandler? IsRevertEvenChanged;

        #endregion 事件

        #region 属性

        /// <summary>
        /// 填充样式
        /// </summary>
        private FillStyles _fillStyle;

        /// <summary>
        /// 方向
        /// </summary>
        private InOutDirection _direction;

        /// <summary>
        /// 旋转方式
        /// </summary>
        private Rotation _rotation;

        /// <summary>
        /// 填充角度
        /// </summary>
        private int _angle;

        /// <summary>
        /// 随机角度
        /// </summary>
        private bool _isRandomAngle;

        /// <summary>
        /// 背景颜色，默认值为黑色，不透明
        /// </summary>
        private CompositeColor _backgroundColor;

        /// <summary>
        /// 选中的复合颜色，默认值为红色，不透明
        /// </summary>
        private CompositeColor _compColor;

        /// <summary>
        /// 填充角度
        /// </summary>
        private float[] _fillAngles;

        /// <summary>
        /// 随机颜色
        /// </summary>
        private bool _isRandomColor;

        /// <summary>
        /// 羽化因子
        /// </summary>
        private int _blurFactor;

        /// <summary>
        /// 逆偶数方向执行
        /// </summary>
        private bool _isRevertEven;

        #endregion 属性

        #region 私有字段

        /// <summary>
        /// 当前复合颜色
        /// </summary>
        private CompositeColor _currCompositeColor;


        /// <summary>
        /// 复合角度
        /// </summary>
        private int _compositeAngle;

        /// <summary>
        /// 是否是进入
        /// </summary>
        private bool _isInside;

        /// <summary>
        /// 是否是顺时针
        /// </summary>
        private bool _isClockwise;

        #endregion 私有字段

        /// <summary>
        /// The default constructor sets the red fill and black background first, then builds all
        /// four cached values. Every field a style method reads therefore has a value before any
        /// property is set; with the default IsRandomAngle of false, the cached angle starts at the
        /// default Angle.
        /// </summary>
        public Fill()
        {
            // 先设置默认值
            _compColor = CompositeColor.RedColor;
            _backgroundColor = CompositeColor.BlackColor;
            UpdateIsInside();
            UpdateCompositeClockwise();
            UpdateCompositeAngle();
            UpdateCompositeColor();
        }

        // 构造函数适配
        public Fill(int id, string name, int parentId, FillStyles fillStyle,
            int angle, CompositeColor backgroundColor, CompositeColor compColor, InOutDirection direction,
            bool isRandomAngle, Rotation rotation, long totalTicks, bool isRandomColor, int repeat,
            long riseTime, long fadeTime, long cycleRiseTime, long cycleFadeTime, float dimmingLevel,
            int blurFactor, bool isRevertEven, IntPoint canvasSize, IntPoint canvasOffset, bool useRasterSize)
            : this()
        {
            // 基础属性
            Id = id;
            // Id must be set before UpdateCompositeAngle runs, because the random angle sequence
            // is seeded from Id.
            Name = name;
            _parentId = parentId;
            // 效果器特定属性
            FillStyle = fillStyle;
            Angle = angle;
            BackgroundColor = backgroundColor;
            CompColor = compColor;
            Direction = direction;
            IsRandomAngle = isRandomAngle;
            Rotation = rotation;
            // 周期效果器属性
            TotalTicks = totalTicks;
            IsRandomColor = isRandomColor;
            Repeat = repeat;
            // UpdateCompositeAngle runs again here because IsRandomAngle was set before Repeat.
            // Without this call, the random angle array would keep the length of the Repeat value
            // that was current when IsRandomAngle changed, and later periods could index past its
            // end.
            UpdateCompositeAngle();
            RiseTime = riseTime;
            FadeTime = fadeTime;
            CyclicRiseTime = cycleRiseTime;
            CyclicFadeTime = cycleFadeTime;
            DimmingLevel = dimmingLevel;
            // 填充效果器特有属性
            BlurFactor = blurFactor;
            IsRevertEven = isRevertEven;
        }

        /// <summary>
        /// Each property below follows the same pattern. The equality guard means that assigning
        /// the current value raises no event and requests no preview. Any cached value that depends
        /// on the property is recomputed before RequestPreviewUpdate, so the preview always sees
        /// the new state.
        /// </summary>
        [SaveLoad]
        public FillStyles FillStyle
        {
            get => _fillStyle;
            set
            {
                if (_fillStyle == value) return;
                _fillStyle = value;
                RequestPreviewUpdate();
                FillStyleChanged?.Invoke(this, EventArgs.Empty);
            }
        }


        [SaveLoad]
        public InOutDirection Direction
        {
            get => _direction;
            set
            {
                if (_direction == value) return;
                _direction = value;
                // With InOutDirection.Random, the in or out choice is rolled here and kept.
                // Assigning Random again while it is already Random is stopped by the guard and
                // does not roll again.
                UpdateIsInside();
                RequestPreviewUpdate();
                DirectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public Rotation Rotation
        {
            get => _rotation;
            set
            {
                if (_rotation == value) return;
                _rotation = value;
                // As with Direction, a Random rotation is resolved into a fixed clockwise flag at
                // this point, not while rendering.
                UpdateCompositeClockwise();
                RequestPreviewUpdate();
                RotationChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public int Angle
        {
            get => _angle;
            set
            {
                if (_angle == value) return;
                _angle = value;
                // When IsRandomAngle is true this rebuilds the whole per-repeat angle array, whose
                // first entry is this angle.
                UpdateCompositeAngle();
                RequestPreviewUpdate();
                AngleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public bool IsRandomAngle
        {
            get => _isRandomAngle;
            set
            {
                if (_isRandomAngle == value) return;
                _isRandomAngle = value;
                UpdateCompositeAngle();
                RequestPreviewUpdate();
                IsRandomAngleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public CompositeColor BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                if (_backgroundColor == value) return;
                _backgroundColor = value;
                RequestPreviewUpdate();
                BackgroundColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public CompositeColor CompColor
        {
            get => _compColor;
            set
            {
                if (_compColor == value) return;
                _compColor = value;
                // When IsRandomColor is true the new CompColor is stored but not displayed; the
                // random colour stays current until the next roll.
                UpdateCompositeColor();
                RequestPreviewUpdate();
                CompColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public bool IsRandomColor
        {
            get => _isRandomColor;
            set
            {
                if (_isRandomColor == value) return;
                _isRandomColor = value;
                UpdateCompositeColor();
                RequestPreviewUpdate();
                IsRandomColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public int BlurFactor
        {
            get => _blurFactor;
            set
            {
                if (_blurFactor == value) return;
                _blurFactor = value;
                RequestPreviewUpdate();
                BlurFactorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [SaveLoad]
        public bool IsRevertEven
        {
            get => _isRevertEven;
            set
            {
                if (_isRevertEven == value) return;
                _isRevertEven = value;
                RequestPreviewUpdate();
                IsRevertEvenChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override void Save(string projectFolderPath)
        {
        }


        /// <summary>
        /// After the base load restores the properties, the four cached values are rebuilt so that
        /// the random direction, rotation, angles and colour match the loaded settings.
        /// </summary>
        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            base.Load(primitives, indexInPrimitives, projectFolderPath);
            UpdateIsInside();
            UpdateCompositeClockwise();
            UpdateCompositeAngle();
            UpdateCompositeColor();
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            // The object initializer runs the public setters in order, so Repeat comes before
            // IsRandomAngle and Angle and the angle array gets the right length. The private
            // _compositeAngle, _isInside and _isClockwise are then copied directly, which
            // overrides any new roll from the Direction and Rotation setters. The clone keeps the
            // same in or out and clockwise choice, while a random colour is rolled again by the
            // colour setters.
            return new Fill()
            {
                Parent = parent,
                Name = Name,
                FillStyle = FillStyle,
                Direction = _direction,
                Rotation = _rotation,
                Repeat = Repeat,
                IsRandomAngle = _isRandomAngle,
                Angle = _angle,
                CompColor = _compColor,
                IsRandomColor = _isRandomColor,
                BackgroundColor = _backgroundColor,
                TotalTicks = TotalTicks,
                _compositeAngle = _compositeAngle,
                _isInside = _isInside,
                _isClockwise = _isClockwise,
                CyclicFadeTime = CyclicFadeTime,
                CyclicRiseTime = CyclicRiseTime,
                BlurFactor = BlurFactor,
                _isRevertEven = _isRevertEven
            };
        }

        /// <summary>
        /// 行进阶段
        /// </summary>
        /// <param name="ticks">行进的Tick</param>
        /// <param name="level">渐变亮度</param>
        /// <returns>是否完成该阶段的渲染</returns>
        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame)
        {
            // Ticks are scaled by Repeat, so the integer part is the repeat index and the fraction
            // is the progress within that repeat. For example, with Repeat 3, TotalTicks 300 and
            // ticks 150, percent is about 1.5, so period is 1 and realPercent is about 0.5.
            // Subtracting the epsilon turns ticks 300 into about 2.999999, so period stays at 2,
            // below Repeat, and indexing _fillAngles by period stays within the array.
            var percent = (float)(ticks * Repeat) / TotalTicks - 0.000001f; // 减去一个epsilon,防止达到100%
            var period = (int)percent;
            var realPercent = percent - period;
            realPercent = LCMath.Clamped(realPercent, 0, 1);

            // 频闪上升时增加亮度,频闪下降时减少亮度
            var cycleRiseOrFadeLevel = GetCycleRiseOrFadeLevel(ticks);
            // The incoming fade level is multiplied by the strobe rise or fall level for this
            // tick, so both dim every colour written below.
            level = cycleRiseOrFadeLevel * level;

            // A null Raster gives a zero raster size and no projection mapping.
            frame = new ScenarioFrame(CanvasSize, CanvasOffset, Raster?.Size ?? IntPoint.Zero, Raster?.RotatedProjectionMapping, isPreview);

            switch (_fillStyle)
            {
                case FillStyles.OneSide:
                    OneSide(frame, realPercent, period, level);
                    break;

                case FillStyles.TwoSides:
                    TwoSides(frame, realPercent, period, level);
                    break;

                case FillStyles.Rect:
                    Rect(frame, realPercent, period, level);
                    break;

                case FillStyles.Rhombus:
                    Rhombus(frame, realPercent, period, level);
                    break;

                case FillStyles.Circle:
                    Circle(frame, realPercent, period, level);
                    break;

                case FillStyles.Fan:
                    Fan(frame, realPercent, period, level);
                    break;

                default:
                    // An unrecognised style leaves the frame empty and reports that nothing was
                    // rendered.
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Blends between the current fill colour and the background by percent and scales the
        /// result by level. The condition swaps the two ends of the blend, which lets each style
        /// choose which colour a point moves away from as its blur percent rises.
        /// </summary>
        private CompositeColor GetColor(bool condition, float percent, float level)
        {
            return condition ? CompositeColor.Lerp(_currCompositeColor, _backgroundColor, percent) * level
                                      : CompositeColor.Lerp(_backgroundColor, _currCompositeColor, percent) * level;
        }

        private void OneSide(ScenarioFrame frame, float percent, int period, float level)
        {
            var width = frame.Width;
            var height = frame.Height;
            // On odd repeats with IsRevertEven set, progress runs backwards, so the sweep retraces
            // the previous pass.
            var isRevert = period % 2 == 1 && _isRevertEven;
            if (isRevert)
            {
                percent = 1 - percent;
            }

            var angle = (float)_compositeAngle;
            if (Repeat > 1 && IsRandomAngle)
            {
                // A reversed odd pass uses the previous period's angle, so it retraces the same
                // line it swept forward; period is odd there, so period - 1 is never negative.
                angle = isRevert ? _fillAngles[period - 1] : _fillAngles[period];
            }
            // The angle is turned by 90 degrees so the moving edge lies across the requested
            // direction. A negative stored angle below -90 stays negative after %, matches none of
            // the ranges and gives a total length of 1.
            angle = (angle + 90) % 360;

            var cosAngle = MathF.Cos(-LCMath.ToRadians(angle));
            var sinAngle = MathF.Sin(-LCMath.ToRadians(angle));
            var halfWidth = width / 2;
            var halfHeight = height / 2;
            // totalLength is the extent of the frame projected onto the sweep direction, with one
            // formula per quadrant. For example, angle 0 becomes 90, where cos is about 0 and sin
            // is -1, so totalLength is -(height + 1).
            var totalLength = angle switch
            {
                >= 90f and < 180f => cosAngle * width + sinAngle * height - 1,
                >= 180f and < 270f => cosAngle * width - sinAngle * height,
                >= 270f and < 360f => -cosAngle * width - sinAngle * height,
                >= 0f and < 90f => -cosAngle * width + sinAngle * height - 1,
                _ => 1f,
            };
            // The edge moves from start to end as percent goes from 0 to 1. For example, with
            // height 10 and BlurFactor 0, totalLength is -11, so lerp runs from -5.5 to 5.5. Then
            // newVector = 5 - y - lerp is at least 0 for rows 0 to 10 at the start and below 0 for
            // all of them at the end. BlurFactor pushes the start further back so the soft band
            // also passes fully across.
            var start = totalLength / 2 - BlurFactor;
            var end = -totalLength / 2;
            var lerp = start + percent * (end - start);
            var colorDict = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                // newVector is the signed distance of the point from the moving edge along the
                // sweep direction, measured from the frame centre.
                var newVector = cosAngle * (halfWidth - point.X) - sinAngle * (halfHeight - point.Y) - lerp;
                var percent2 = 1f;
                // Only points on the non-negative side within BlurFactor of the edge get a partial
                // blend; at BlurFactor 0 every point uses the full percent of 1.
                if (newVector >= 0 && BlurFactor > 0)
                {
                    percent2 = newVector / BlurFactor;
                    percent2 = percent2 <= 1 ? percent2 : 1;
                }
                colorDict[point] = GetColor(newVector >= 0, percent2, level);
            }
            frame.SetColors(colorDict);
        }

        private void TwoSides(ScenarioFrame frame, float percent, int period, float level)
        {
            var isRevert = period % 2 == 1 && _isRevertEven;
            if (isRevert)
            {
                percent = 1 - percent;
            }

            var angle = (float)_compositeAngle;
            if (Repeat > 1 && IsRandomAngle)
            {
                angle = isRevert ? _fillAngles[period - 1] : _fillAngles[period];
            }
            angle = (angle + 90) % 360;


            var width = frame.Width;
            var height = frame.Height;

            var cosAngle = MathF.Cos(-LCMath.ToRadians(angle));
            var sinAngle = MathF.Sin(-LCMath.ToRadians(angle));
            var totalLength = angle switch
            {
                >= 90f and < 180f => cosAngle * width + sinAngle * height - 1,
                >= 180f and < 270f => cosAngle * width - sinAngle * height,
                >= 270f and < 360f => -cosAngle * width - sinAngle * height,
                >= 0f and < 90f => -cosAngle * width + sinAngle * height - 1,
                _ => 1f,
            };

            var start = totalLength / 2 - BlurFactor;
            var end = 0f;
            // For an outward fill the travel is reversed, running from the centre out to start.
            if (!_isInside)
            {
                end = start;
                start = 0f;
            }
            var lerp = start + percent * (end - start);
            var colorDict = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                // newVector uses the point and newVector2 uses its reflection through the frame
                // centre. Testing both gives two edges symmetric about the centre, which close in
                // (inside) or open out (outside).
                var newVector = cosAngle * ((width - point.X * 2) * 0.5f) - sinAngle * ((height - point.Y * 2) * 0.5f) - lerp;
                var newVector2 = cosAngle * ((width - (width - point.X) * 2) * 0.5f) - sinAngle * ((height - (height - point.Y) * 2) * 0.5f) - lerp;
                var colorPercent = 0f;     // 绝对百分比
                // Adding 0.01 keeps the division finite when BlurFactor is 0.
                var blurPercent1 = newVector / (BlurFactor + 0.01f); //羽化百分比1
                blurPercent1 = blurPercent1 <= 1 ? blurPercent1 : 1;
                var blurPercent2 = newVector2 / (BlurFactor + 0.01f); // 羽化百分比2
                blurPercent2 = blurPercent2 <= 1 ? blurPercent2 : 1;
                // Only points on the non-negative side of both edges get a partial blend, from
                // whichever edge is nearer; all other points keep colorPercent 0.
                if (newVector >= 0 && newVector2 > 0)
                {
                    colorPercent = MathF.Min(blurPercent1, blurPercent2);
                }
                // XOR with the negated direction flips which region gets which end of the blend
                // for outward fills.
                var flag = (newVector >= 0 || newVector2 > 0) ^ !_isInside;
                colorDict[point] = GetColor(flag, colorPercent, level);
            }

            frame.SetColors(colorDict);
        }

        private void Rect(ScenarioFrame frame, float percent, int period, float level)
        {
            if (period % 2 == 1 && _isRevertEven)
            {
                percent = 1 - percent;
            }

            var w = frame.Width;
            var h = frame.Height;

            // The box is computed against a frame grown by BlurFactor + 1 on each side, so at
            // either end of the sweep the soft edge lies fully outside or fully collapsed.
            var width = w + (BlurFactor + 1) * 2;
            var height = h + (BlurFactor + 1) * 2;

            // Outward fills run the progress backwards, so the same shrinking box grows instead.
            percent = !_isInside ? 1 - percent : percent;

            // The box spans blurW to blurWW horizontally and blurH to blurHH vertically. For
            // example, with w 10 and BlurFactor 0, at percent 0 it covers 0 to 10 plus the 0.1
            // margin. At percent 1 the left side is 5.9 and the right side is 4.1, so the box is
            // empty.
            var blurW = percent * width * 0.5f;
            var blurWW = w - percent * width * 0.5f;
            var blurH = percent * height * 0.5f;
            var blurHH = h - percent * height * 0.5f;
            var blurHalf = BlurFactor + 0.1f;

            Dictionary<IntPoint, CompositeColor> colorDict = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                var x = point.X;
                var y = point.Y;
                var blurWStart = blurW - blurHalf;
                var blurWEnd = blurWW + blurHalf;
                var blurHStart = blurH - blurHalf;
                var blurHEnd = blurHH + blurHalf;

                bool isInBlurBox = x >= blurWStart && x <= blurWEnd && y >= blurHStart && y <= blurHEnd;

                float percent3 = 1;
                float percent1 = 1;
                float percent2;
                float percent4 = 1;
                float percent5 = 1;

                if (isInBlurBox)
                {
                    var l1 = x - blurWStart;
                    var l2 = blurWEnd - x;
                    var l3 = y - blurHStart;
                    var l4 = blurHEnd - y;

                    // Each lX is the distance from the point to one side of the widened box. A
                    // side blends only within blurHalf of it.
                    if (l4 < blurHalf)
                        percent5 = l4 / blurHalf;

                    if (l3 < blurHalf)
                        percent4 = l3 / blurHalf;

                    if (l1 < blurHalf)
                        percent1 = l1 / blurHalf;

                    // percent2 is not capped, but the minimum with percent1, which is at most 1,
                    // keeps the final percent in 0 to 1.
                    percent2 = l2 / blurHalf;

                    var percent6 = MathF.Min(percent1, percent2);
                    var percent7 = MathF.Min(percent4, percent5);
                    percent3 = MathF.Min(percent6, percent7);
                }

                // A point takes the box side of the blend when its position inside or outside the
                // box matches the fill direction.
                colorDict[point] = GetColor(isInBlurBox == _isInside, percent3, level);
            }

            frame.SetColors(colorDict);
        }

        private void Rhombus(ScenarioFrame frame, float percent, int period, float level)
        {
            if (period % 2 == 1 && _isRevertEven)
            {
                percent = 1 - percent;
            }

            var w = frame.Width;
            var h = frame.Height;

            var width = w + 1 + BlurFactor;
            var height = h + 1 + BlurFactor;
            // blurWidth and blurHeight scale the progress by the height-to-width ratio. Together
            // with the formula below, this makes the diamond's half-diagonals realPercent times
            // width across and realPercent times height down, where width and height are the
            // enlarged sizes.
            var hwRatio = (float)height / width;
            // Inward fills start at full size and shrink, so the progress is inverted for them.
            var realPercent = _isInside ? 1 - percent : percent;
            var blurWidth = hwRatio * realPercent * height;
            var blurHeight = hwRatio * realPercent * width;
            var halfW = frame.Width * 0.5f;
            var halfH = frame.Height * 0.5f;

            Dictionary<IntPoint, CompositeColor> colorDict = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                var x = point.X;
                var y = point.Y;
                // minX and minY are the diamond tips on the same side of the centre as the point.
                var minX = x < halfW ? halfW - blurWidth : halfW + blurWidth;
                var minY = y < halfH ? halfH - blurHeight : halfH + blurHeight;
                var distanceSquaredCenter = (x - halfW) * (x - halfW) + (y - minY) * (y - halfH);
                var distanceSquaredClosest = (x - halfW) * (x - minX) + (y - minY) * (y - minY);
                // Expanding both products, this difference equals blurWidth * |x - halfW| +
                // blurHeight * |y - halfH| - blurHeight squared. It is therefore negative exactly
                // inside the diamond, and 0 everywhere when realPercent is 0.
                var distanceSquaredPoint = distanceSquaredCenter - distanceSquaredClosest;
                var percent2 = 1f;
                if (distanceSquaredPoint < 0)
                {
                    // The square root of the negated difference is the blend amount, divided by
                    // BlurFactor + 0.1 so that BlurFactor 0 still divides safely.
                    percent2 = MathF.Sqrt(-distanceSquaredPoint) / (BlurFactor + 0.1f);
                }
                percent2 = percent2 < 1 ? percent2 : 1;
                colorDict[point] = GetColor(distanceSquaredPoint < 0 == _isInside, percent2, level);
            }

            frame.SetColors(colorDict);
        }

        private void Circle(ScenarioFrame frame, float percent, int period, float level)
        {
            if (period % 2 == 1 && _isRevertEven)
            {
                percent = 1 - percent;
            }

            var w = frame.Width;
            var h = frame.Height;

            // The radius is half the frame diagonal plus a small margin plus the square root of
            // BlurFactor. For example, an 8 by 6 frame with BlurFactor 0 gives 5.1, so a full
            // circle covers every corner.
            var radius = MathF.Sqrt(w * (float)w + h * (float)h) * 0.5f + 0.1f + MathF.Sqrt(BlurFactor);

            // Despite its name, realPercent is the current circle radius: it shrinks from full
            // size for inward fills and grows from 0 for outward ones.
            var realPercent = _isInside ? (1 - percent) * radius : percent * radius;

            var centerX = w * 0.5f;
            var centerY = h * 0.5f;
            Dictionary<IntPoint, CompositeColor> colorDict = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                var x = point.X;
                var y = point.Y;
                var distanceSquaredCenter = (x - centerX) * (x - centerX) + (y - centerY) * (y - centerY);

                // This is positive only for points strictly inside the current circle. Its square
                // root drives the blur percent, which reaches 1 once the point is far enough
                // inside.
                var distanceSquaredPoint = realPercent * realPercent - distanceSquaredCenter;

                var percent2 = 1f;
                var isOutsideCircle = true;
                if (distanceSquaredPoint > 0)
                {
                    percent2 = MathF.Sqrt(distanceSquaredPoint) / (float)(BlurFactor + 0.1); // 羽化百分比
                    percent2 = percent2 < 1 ? percent2 : 1;
                    isOutsideCircle = false;
                }

                // XOR with the direction means an inward fill treats points outside the circle as
                // the region being filled.
                colorDict[point] = GetColor(isOutsideCircle ^ _isInside, percent2, level);
            }

            frame.SetColors(colorDict);
        }

        private void Fan(ScenarioFrame frame, float percent, int period, float level)
        {
            var isRevert = period % 2 == 1 && _isRevertEven;
            if (isRevert)
            {
                percent = 1 - percent;
            }

            // BlurFactor is read as a share of a full turn: each unit gives 3.6 degrees of soft
            // edge.
            var blurAngle = 3.6f * BlurFactor;
            var limit = percent * 360;
            var blurAngle1 = 0f;
            if (limit < blurAngle)
            {
                blurAngle1 = blurAngle - limit;
            }

            var w = frame.Width;
            var h = frame.Height;
            // The sweep angle overshoots 360 so that the soft edge also passes the start line.
            // While percent * 360 is still below blurAngle, the blur term is trimmed so that it
            // equals percent * 360. For example, with BlurFactor 10 the angle is 36.5 at percent
            // 0.05 and 406 at percent 1.
            var angle = percent * 370 + blurAngle - blurAngle1;
            var compAngle = (float)_compositeAngle;
            if (Repeat > 1 && IsRandomAngle)
            {
                compAngle = isRevert ? _fillAngles[period - 1] : _fillAngles[period];
            }

            // The start direction is the negated composite angle or random angle, turned into a
            // rotation of the point offsets.
            var winAngle = LCMath.ToRadians((-compAngle % 360));
            var winAngleCos = MathF.Cos(winAngle);
            var winAngleSin = MathF.Sin(winAngle);
            var halfW = w * 0.5f;
            var halfH = h * 0.5f;
            var right = 1f;
            var left = -1f;
            // Swapping the signs of left and right mirrors the vertical axis and the rotation
            // terms, which reverses the direction of the sweep.
            if (_isClockwise)
            {
                right = -1f;
                left = 1f;
            }
            Dictionary<IntPoint, CompositeColor> colorDict = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                var x = point.X;
                var y = point.Y;
                var newX = x - halfW;
                var newY = (y - halfH) * left;
                var vector1 = newX * winAngleCos + newY * left * winAngleSin;
                var vector2 = newX * right * winAngleSin + newY * winAngleCos;
                // Atan2 plus 180 gives the point's bearing in 0 to 360. The bearing is negative
                // after subtracting the sweep angle once the sector has passed the point, and it
                // becomes a soft blend within blurAngle of the leading edge.
                var newAngle = LCMath.ToDegrees(MathF.Atan2(vector2, vector1)) + 180 - angle;
                var percent2 = 1f;
                if (newAngle < 0)
                {
                    percent2 = MathF.Abs(newAngle / (blurAngle + 0.1f));
                    percent2 = percent2 < 1 ? percent2 : 1;
                }
                var isSwept = newAngle < 0;
                colorDict[point] = GetColor(isSwept == _isInside, percent2, level);
            }
            frame.SetColors(colorDict);
        }

        #region 私有

        /// <summary>
        /// 更新当前复合颜色
        /// </summary>
        private void UpdateCompositeColor()
        {
            // A random colour uses three random bytes followed by three zero arguments. It is
            // rolled only when this method runs, not on each frame.
            _currCompositeColor = IsRandomColor ?
                new CompositeColor(LCRandom.RandomNextByte(), LCRandom.RandomNextByte(), LCRandom.RandomNextByte(), 0, 0,0) :
                _compColor;
        }

        /// <summary>
        /// 更新复合角度
        /// </summary>
        private void UpdateCompositeAngle()
        {
            if (IsRandomAngle)
            {
                // Seeding with Id gives the same angle sequence every time for a given effect. The
                // first repeat always uses Angle, and later repeats get values from 0 to 358 drawn
                // from Next(359).
                var rnd = new Random(Id);
                _fillAngles = new float[Repeat];
                for (int i = 0; i < Repeat; i++)
                {
                    if (i == 0)
                    {
                        _fillAngles[i] = _angle;
                    }
                    else
                    {
                        _fillAngles[i] = rnd.Next(359);
                    }
                }
            }
            else
            {
                // _compositeAngle is updated only when angles are not random; while IsRandomAngle
                // is set, it keeps its previous value.
                _compositeAngle = _angle;
            }
        }

        private void UpdateIsInside()
        {
            // Because && binds before ||, this reads as Inside or (Random and a coin flip). The
            // flip happens once per call and is kept until the next call.
            _isInside = _direction == InOutDirection.Inside || _direction == InOutDirection.Random && LCRandom.RandomNext(2) < 1;
        }

        private void UpdateCompositeClockwise()
        {
            // Same rule as UpdateIsInside, applied to Rotation: Clockwise, or Random with a coin
            // flip that is held until the next call.
            _isClockwise = _rotation == Rotation.Clockwise || _rotation == Rotation.Random && LCRandom.RandomNext(2) < 1;
        }

        #endregion 私有
    }
}
