using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System;
using System.IO;
using System.Threading;

namespace AlbeDor.Model.Entities.Playing.Effects
{
    /// <summary>
    /// Plays the frames FromFrame to ToFrame of a video at the video's own rate, over and over for
    /// as long as the effect lasts. The canvas is the video picture, seen by the raster through
    /// CanvasOffset; with FitToRaster (and always where the video is smaller than the raster) the
    /// picture is scaled to the raster.
    /// </summary>
    public class Avi : BaseMediaEffect
    {
        private const int MS_IN_SEC = 1000;

        public event EventHandler FromFrameChanged;
        public event EventHandler ToFrameChanged;
        public event EventHandler FitToRasterChanged;

        private int _fromFrame;
        private int _toFrame;
        private bool _fitToRaster;

        private readonly Lock _lock = new();
        private bool _videoRead;
        private float _videoRate;
        private int _videoMaxFrame;
        private float _videoDuration;
        private int _videoWidth;
        private int _videoHeight;
        private VideoCapture _capture;
        /// <summary>
        /// Index of the frame the capture reads next, so playing on needs no seek.
        /// </summary>
        private int _nextFrame = -1;
        private int _cachedFrame = -1;
        private IntPoint _cachedSize;
        private byte[] _cachedBytes;

        #region Properties
        [SaveLoad]
        public int FromFrame
        {
            get => _fromFrame;
            set => SetAndRaise(ref _fromFrame, value, FromFrameChanged);
        }

        /// <summary>
        /// Last frame played; 0 plays to the end of the video.
        /// </summary>
        [SaveLoad]
        public int ToFrame
        {
            get => _toFrame;
            set => SetAndRaise(ref _toFrame, value, ToFrameChanged);
        }

        [SaveLoad]
        public bool FitToRaster
        {
            get => _fitToRaster;
            set
            {
                if (_fitToRaster == value) return;
                _fitToRaster = value;
                RequestPreviewUpdate();
                UseRasterSizeChangedInvoke();
                FitToRasterChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Frames per second of the video.
        /// </summary>
        public float VideoRate { get { ReadVideo(); return _videoRate; } }

        /// <summary>
        /// Index of the video's last frame.
        /// </summary>
        public int VideoMaxFrame { get { ReadVideo(); return _videoMaxFrame; } }

        /// <summary>
        /// Seconds up to the video's last frame.
        /// </summary>
        public float VideoDuration { get { ReadVideo(); return _videoDuration; } }

        public int VideoWidth { get { ReadVideo(); return _videoWidth; } }

        public int VideoHeight { get { ReadVideo(); return _videoHeight; } }

        /// <summary>
        /// The video is smaller than the raster, so it is always scaled to it.
        /// </summary>
        public bool IsSmallCanvas
        {
            get
            {
                var raster = Raster;
                return raster != null && (VideoWidth < raster.Size.X || VideoHeight < raster.Size.Y);
            }
        }

        private bool IsFitted => Raster != null && (_fitToRaster || IsSmallCanvas);

        /// <summary>
        /// The video picture, or the raster when it is scaled to it.
        /// </summary>
        public override IntPoint CanvasSize
        {
            get => IsFitted ? Raster.Size : new IntPoint(VideoWidth, VideoHeight);
            set => base.CanvasSize = value;
        }
        #endregion

        protected override void OnFileChanged()
        {
            lock (_lock)
            {
                _videoRead = false;
                CloseCapture();
            }
        }

        /// <summary>
        /// Reads rate, length and picture size of the video once per file.
        /// </summary>
        private void ReadVideo()
        {
            lock (_lock)
            {
                if (_videoRead) return;
                _videoRead = true;
                var path = FullFilePath;
                var film = new FilmParams(path);
                _videoRate = film.Rate;
                _videoMaxFrame = film.MaxFrame;
                _videoDuration = film.FullDuration;
                _videoWidth = 0;
                _videoHeight = 0;
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
                using var capture = new VideoCapture(path);
                _videoWidth = (int)capture.Get(CapProp.FrameWidth);
                _videoHeight = (int)capture.Get(CapProp.FrameHeight);
            }
        }

        /// <summary>
        /// The frame shown at ticks: counted at the video's rate from FromFrame, and starting again
        /// at FromFrame after ToFrame. Example: 25 fps, frames 10 to 59 (50 frames) give frame 35 at
        /// 1000 ticks and frame 10 again at 2000.
        /// </summary>
        public int GetFrameIndex(long ticks)
        {
            var last = _toFrame > 0 ? Math.Min(_toFrame, VideoMaxFrame) : VideoMaxFrame;
            var first = Math.Clamp(_fromFrame, 0, last);
            var count = last - first + 1;
            var passed = (long)(Math.Max(ticks, 0) * (double)VideoRate / MS_IN_SEC);
            return first + (int)(passed % count);
        }

        /// <summary>
        /// No frame while the video cannot be read.
        /// </summary>
        protected override bool TryFillFrame(long ticks, float level, bool isPreview, out ScenarioFrame frame)
        {
            frame = null;
            if (VideoRate <= 0 || VideoWidth <= 0 || VideoHeight <= 0)
            {
                return false;
            }
            var raster = Raster;
            var canvas = CanvasSize;
            var bytes = GetFrameBytes(GetFrameIndex(ticks), canvas);
            if (bytes == null)
            {
                return false;
            }
            var pixels = (byte[])bytes.Clone();
            MultiplyArray(pixels, level);
            frame = new ScenarioFrame(canvas, CanvasOffset, raster?.Size ?? IntPoint.Zero, raster?.RotatedProjectionMapping, isPreview)
            {
                CanvasBytes = pixels
            };
            return true;
        }

        /// <summary>
        /// The picture of a frame as BGR bytes, row by row, in the canvas size.
        /// </summary>
        private byte[] GetFrameBytes(int index, IntPoint size)
        {
            lock (_lock)
            {
                if (_cachedFrame == index && _cachedSize == size)
                {
                    return _cachedBytes;
                }
                var path = FullFilePath;
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return null;
                }
                _capture ??= new VideoCapture(path);
                if (_nextFrame != index)
                {
                    _capture.Set(CapProp.PosFrames, index);
                }
                using var mat = new Mat();
                if (!_capture.Read(mat))
                {
                    _nextFrame = -1;
                    return null;
                }
                _nextFrame = index + 1;

                var data = GetScaledPixels(mat, size.X, size.Y);
                if (data == null || data.GetLength(2) != 3)
                {
                    return null;
                }
                var bytes = new byte[data.Length];
                Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
                _cachedFrame = index;
                _cachedSize = size;
                _cachedBytes = bytes;
                return bytes;
            }
        }

        private void CloseCapture()
        {
            _capture?.Dispose();
            _capture = null;
            _nextFrame = -1;
            _cachedFrame = -1;
            _cachedBytes = null;
        }

        protected override Effect Clone(IPlayingEntity parent)
        {
            var clone = new Avi
            {
                Parent = parent,
                Name = Name,
                TotalTicks = TotalTicks,
                FromFrame = _fromFrame,
                ToFrame = _toFrame,
                FitToRaster = _fitToRaster,
            };
            CopyMediaParams(clone);
            return clone;
        }
    }
}
