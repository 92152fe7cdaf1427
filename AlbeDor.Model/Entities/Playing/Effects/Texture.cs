/*
 * Per tick, reads the picture file through Emgu CV into a BGR byte array and caches it until the
 * file, the stretch flag or, when stretched, the canvas size changes. It turns the elapsed share
 * of TotalTicks into a pixel offset along the scroll angle, then copies one wrapped picture pixel
 * into each raster point, scaled by level. OnFileChanged drops the cache so the next frame rereads
 * the file. When the picture is missing or unusable, TryFillFrame returns false with a null frame.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System;
using System.Collections.Generic;
using System.IO;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// Shows a picture on the canvas, one pixel per canvas cell, tiled where it is smaller than the
    /// canvas; a stretched picture is scaled to the canvas. The picture scrolls Speed times over the
    /// effect's length in the direction of Angle, and with IsFloatingAngle that direction turns a
    /// full circle over the length.
    /// </summary>
    public class Texture : BaseMediaEffect
    {
        public event EventHandler AngleChanged;
        public event EventHandler SpeedChanged;
        public event EventHandler IsFloatingAngleChanged;
        public event EventHandler IsStretchedChanged;

        private int _angle;
        /// <summary>
        /// Starts at 0, so a new Texture does not scroll until Speed is set.
        /// </summary>
        private int _speed;
        private bool _isFloatingAngle;
        private bool _isStretched;

        /// <summary>
        /// The picture as read, BGR rows; reread when the file, the stretch or the canvas changes.
        /// </summary>
        private byte[,,] _pixels;
        /// <summary>
        /// The file path that _pixels was read for, plus the canvas size when stretched; null
        /// forces a reread.
        /// </summary>
        private string _pixelsKey;

        [SaveLoad]
        public int Angle
        {
            get => _angle;
            set => SetAndRaise(ref _angle, value, AngleChanged);
        }

        [SaveLoad]
        public int Speed
        {
            get => _speed;
            set => SetAndRaise(ref _speed, value, SpeedChanged);
        }

        [SaveLoad]
        public bool IsFloatingAngle
        {
            get => _isFloatingAngle;
            set => SetAndRaise(ref _isFloatingAngle, value, IsFloatingAngleChanged);
        }

        [SaveLoad]
        public bool IsStretched
        {
            get => _isStretched;
            set => SetAndRaise(ref _isStretched, value, IsStretchedChanged);
        }

        protected override void OnFileChanged()
        {
            _pixels = null;
            _pixelsKey = null;
        }

        /// <summary>
        /// No frame while the picture cannot be read.
        /// </summary>
        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame)
        {
            frame = CreateFrame(isPreview);
            // The size is passed because a stretched picture is read at the canvas size.
            var pixels = GetPixels(frame.Width, frame.Height);
            if (pixels == null)
            {
                frame = null;
                return false;
            }
            int texHeight = pixels.GetLength(0);
            int texWidth = pixels.GetLength(1);

            var progress = TotalTicks > 0 ? (float)ticks / TotalTicks : 0f;
            var angle = _isFloatingAngle ? _angle + progress * 360f : _angle;
            // Scrolled distance in picture sizes: Speed 2 moves the picture twice across.
            var distance = progress * _speed;
            // With angle 0, Speed 2, half the length gone and a 100-pixel-wide picture, offsetX is
            // 0.5 * 2 * 100 = 100. Y is negated because rows grow downward, so positive angles
            // move the picture up.
            var offsetX = (int)MathF.Round(MathF.Cos(LCMath.ToRadians(angle)) * distance * texWidth);
            var offsetY = (int)MathF.Round(-MathF.Sin(LCMath.ToRadians(angle)) * distance * texHeight);

            var colors = new Dictionary<IntPoint, CompositeColor>();
            foreach (var point in frame.GetRasterPoints(frame.IsPreview))
            {
                // Subtracting the offset shifts the picture by it, and Wrap tiles the picture in
                // both directions, including negative coordinates.
                var x = Wrap(point.X - offsetX, texWidth);
                var y = Wrap(point.Y - offsetY, texHeight);
                // Channels are stored as blue, green, red, so index 2 is red.
                var color = new CompositeColor(pixels[y, x, 2], pixels[y, x, 1], pixels[y, x, 0]);
                colors[point] = color * level;
            }
            frame.SetColors(colors);
            return true;
        }

        private byte[,,] GetPixels(int canvasWidth, int canvasHeight)
        {
            var path = FullFilePath;
            var key = _isStretched ? $"{path}|{canvasWidth}x{canvasHeight}" : path;
            if (_pixelsKey == key)
            {
                return _pixels;
            }
            // The key is stored before reading, so a missing or unreadable file is not retried on
            // every frame. It is retried only when the key changes or OnFileChanged clears it.
            _pixelsKey = key;
            _pixels = null;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            using var img = CvInvoke.Imread(path, ImreadModes.Color);
            _pixels = _isStretched && canvasWidth > 0 && canvasHeight > 0
                ? GetScaledPixels(img, canvasWidth, canvasHeight)
                : img.GetData() as byte[,,];
            // Only three-channel pictures with at least one row and one column are kept, so Wrap
            // never gets a size of 0.
            if (_pixels != null && (_pixels.GetLength(2) != 3 || _pixels.GetLength(0) == 0 || _pixels.GetLength(1) == 0))
            {
                _pixels = null;
            }
            return _pixels;
        }

        private static int Wrap(int value, int size)
        {
            // The C# remainder keeps the sign of value: Wrap(-3, 10) first gives -3, then 7.
            var result = value % size;
            return result < 0 ? result + size : result;
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            var clone = new Texture
            {
                Parent = parent,
                Name = Name,
                TotalTicks = TotalTicks,
                Angle = _angle,
                Speed = _speed,
                IsFloatingAngle = _isFloatingAngle,
                IsStretched = _isStretched,
            };
            // Copies the media settings held by the base class, such as the file, which the
            // initializer above does not set.
            CopyMediaParams(clone);
            return clone;
        }
    }
}
