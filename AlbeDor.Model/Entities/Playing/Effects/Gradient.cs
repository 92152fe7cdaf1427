using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing.Effects.Enums;
using AlbeDor.Model.Interfaces;
using System;
using System.Collections.Generic;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// Runs the colours of ColorsPalette, blended into each other and repeating, across the
    /// canvas. FillStyle gives the shape: around the centre (ByBox), along the angle (ByAngle) or
    /// by the distance from the centre line at the angle (ByDistance). The palette passes Speed
    /// times over the effect's length; Scale stretches it, so Scale 2 shows half of it across the
    /// canvas.
    /// </summary>
    public class Gradient : Effect
    {
        #region Events
        public event EventHandler AngleChanged;
        public event EventHandler ColorStackChanged;
        public event EventHandler DirectionChanged;
        public event EventHandler FillStyleChanged;
        public event EventHandler IsRandomAngleChanged;
        public event EventHandler RotationChanged;
        public event EventHandler SpeedChanged;
        public event EventHandler ScaleChanged;
        #endregion

        #region Fields
        private FillStyles _fillStyle = FillStyles.ByAngle;
        private InOutDirection _direction;
        private Rotation _rotation;
        private int _angle;
        private bool _isRandomAngle;
        private List<CompositeColor> _colorsPalette;
        private float _scale = 1f;
        private int _speed = 1;

        private int _compositeAngle;
        private bool _isInside;
        private bool _isClockwise;
        #endregion

        public Gradient()
        {
            _colorsPalette = [CompositeColor.RedColor, CompositeColor.BlueColor];
            UpdateIsInside();
            UpdateCompositeClockwise();
            UpdateCompositeAngle();
        }

        #region Properties
        [SaveLoad]
        public FillStyles FillStyle
        {
            get => _fillStyle;
            set => SetAndRaise(ref _fillStyle, value, FillStyleChanged);
        }

        [SaveLoad]
        public InOutDirection Direction
        {
            get => _direction;
            set => SetAndRaise(ref _direction, value, DirectionChanged, UpdateIsInside);
        }

        [SaveLoad]
        public Rotation Rotation
        {
            get => _rotation;
            set => SetAndRaise(ref _rotation, value, RotationChanged, UpdateCompositeClockwise);
        }

        [SaveLoad]
        public int Angle
        {
            get => _angle;
            set => SetAndRaise(ref _angle, value, AngleChanged, UpdateCompositeAngle);
        }

        [SaveLoad]
        public bool IsRandomAngle
        {
            get => _isRandomAngle;
            set => SetAndRaise(ref _isRandomAngle, value, IsRandomAngleChanged, UpdateCompositeAngle);
        }

        [SaveLoad]
        public List<CompositeColor> ColorsPalette
        {
            get => _colorsPalette;
            set => SetAndRaise(ref _colorsPalette, value ?? [], ColorStackChanged);
        }

        [SaveLoad]
        public float Scale
        {
            get => _scale;
            set => SetAndRaise(ref _scale, value, ScaleChanged);
        }

        [SaveLoad]
        public int Speed
        {
            get => _speed;
            set => SetAndRaise(ref _speed, value, SpeedChanged);
        }
        #endregion

        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame)
        {
            frame = CreateFrame(isPreview);

            var w = frame.Width;
            var h = frame.Height;
            var halfW = w * 0.5f;
            var halfH = h * 0.5f;
            var cosa = MathF.Cos(LCMath.ToRadians(_compositeAngle));
            var sina = MathF.Sin(LCMath.ToRadians(_compositeAngle));
            // The canvas' extent along the angle, so ByAngle runs from 0 at one edge to 1 at the
            // other.
            var extent = MathF.Abs(cosa) * w + MathF.Abs(sina) * h;
            if (LCMath.IsZero(extent))
                extent = 1f;
            var scale = LCMath.IsZero(_scale) ? 1f : _scale;

            // Palette passes so far. Inside (or Clockwise for ByBox) runs the colours one way,
            // Outside and CounterClockwise the other.
            var shift = TotalTicks > 0 ? (float)ticks * _speed / TotalTicks : 0f;
            var forward = _fillStyle == FillStyles.ByBox ? _isClockwise : _isInside;
            if (!forward)
                shift = -shift;

            var colors = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                var dx = point.X - halfW;
                var dy = halfH - point.Y;
                var along = dx * cosa + dy * sina;
                float position;
                switch (_fillStyle)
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

                colors[point] = GetPaletteColor(position / scale + shift) * level;
            }
            frame.SetColors(colors);
            return true;
        }

        /// <summary>
        /// The palette repeats every 1: 0 is the first colour, and each colour blends into the
        /// next, the last one back into the first.
        /// </summary>
        private CompositeColor GetPaletteColor(float position)
        {
            var count = _colorsPalette.Count;
            if (count == 0)
                return CompositeColor.BlackColor;

            var scaled = (position - MathF.Floor(position)) * count;
            var index = (int)scaled % count;
            var next = (index + 1) % count;
            return CompositeColor.Lerp(_colorsPalette[index], _colorsPalette[next], scaled - MathF.Floor(scaled));
        }

        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            base.Load(primitives, indexInPrimitives, projectFolderPath);
            UpdateIsInside();
            UpdateCompositeClockwise();
            UpdateCompositeAngle();
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            return new Gradient
            {
                Parent = parent,
                Name = Name,
                TotalTicks = TotalTicks,
                FillStyle = _fillStyle,
                Direction = _direction,
                Rotation = _rotation,
                IsRandomAngle = _isRandomAngle,
                Angle = _angle,
                ColorsPalette = new List<CompositeColor>(_colorsPalette),
                Scale = _scale,
                Speed = _speed,
                // Keeps a Random direction, rotation or angle as the source resolved it.
                _isInside = _isInside,
                _isClockwise = _isClockwise,
                _compositeAngle = _compositeAngle,
            };
        }

        private void UpdateCompositeAngle()
        {
            // A random angle is drawn once per assignment and holds for the whole effect.
            _compositeAngle = _isRandomAngle ? LCRandom.RandomNext(360) : _angle;
        }

        private void UpdateIsInside()
        {
            _isInside = _direction == InOutDirection.Inside || _direction == InOutDirection.Random && LCRandom.RandomNext(2) < 1;
        }

        private void UpdateCompositeClockwise()
        {
            _isClockwise = _rotation == Rotation.Clockwise || _rotation == Rotation.Random && LCRandom.RandomNext(2) < 1;
        }
    }
}
