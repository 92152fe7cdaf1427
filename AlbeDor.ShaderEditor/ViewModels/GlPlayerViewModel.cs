/*
 * Renders the current shader into a bitmap on a self-rescheduling timer and exposes playback,
 * canvas size and render timing for binding. The timer fires once per arming: Play arms it, and
 * each OnDrawTimer call draws a frame, advances shader time only while playing, and re-arms
 * itself, so frames keep drawing with frozen time after Pause or Stop. Canvas size changes are
 * throttled into BuildBitmapData, which resizes the shader and replaces the bitmap under the same
 * lock the timer holds while drawing. Properties set from the timer thread are posted to the UI
 * dispatcher.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Threading;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using AlbeDor.ShaderEffects.Gl;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Silk.NET.OpenGL;

namespace AlbeDor.ShaderEditor.ViewModels
{
    public partial class GlPlayerViewModel : ViewModelBase
    {
        const int ShaderCanvasWidth = 400;
        const int ShaderCanvasHeight = 400;
        public const decimal MinShaderCanvasWidth = 15;
        public const decimal MinShaderCanvasHeight = 15;
        public const decimal MaxShaderCanvasWidth = 1000;
        public const decimal MaxShaderCanvasHeight = 1000;
        public List<int> AvailableFPS { get; } = new(){10, 25, 33, 40 };

        readonly GlService _glService;
        readonly Timer _drawTimer;
        readonly Lock _lock = new();
        LCShaders.ShaderViewModel? _currentShader;

        bool _disposing;
        /// <summary>
        /// Seconds of shader time, advanced by _drawInterval / 1000 per frame while playing;
        /// _effectTime is the same value wrapped into [0, Duration).
        /// </summary>
        float _iTime;
        float _effectTime;
        /// <summary>
        /// Milliseconds between frames, kept at 1000 / CurrentFps; the default 40 matches the
        /// initial 25 fps.
        /// </summary>
        float _drawInterval = 40;
        int _bitmapPixelsCount;
        PixelFormat _pixelFormat = PixelFormat.Bgr;

        readonly Stopwatch _fpsStopwatch = new();
        readonly Queue<double> _durationAccumulator = new();

        [Reactive]
        bool _isPlaying;

        [Reactive]
        int _canvasWidth = ShaderCanvasWidth;

        [Reactive]
        int _canvasHeight = ShaderCanvasHeight;

        [Reactive]
        bool _isInfinity = true;

        [Reactive]
        int _currentFps = 25;

        [Reactive]
        int _duration = 2;

        [Reactive]
        WriteableBitmap _bitmap;

        [Reactive]
        TimeSpan _instanceDuration;

        [Reactive]
        TimeSpan _averageDuration;


        public GlPlayerViewModel(GlService glService) {
            _glService = glService;
            _drawTimer = new Timer(OnDrawTimer);

            // For example, 25 fps gives 40 ms. The running timer picks up the new interval at its
            // next re-arm.
            this.WhenAnyValue(viewModel => viewModel.CurrentFps).Do(fps => _drawInterval = 1000f / fps).Subscribe();
            this.WhenAnyValue(viewModel => viewModel.CanvasWidth, viewModel => viewModel.CanvasHeight)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .Do(_ => BuildBitmapData())
                .Subscribe();


            // The initial WhenAnyValue emission is delayed by the 500 ms throttle, so the bitmap
            // is also built here so that it exists at construction.
            BuildBitmapData();
        }

        [ReactiveCommand()]
        public void Play() {
            IsPlaying = true;
            // Only arms the first tick; later ticks are scheduled by OnDrawTimer itself.
            _drawTimer.Change(TimeSpan.FromMilliseconds(_drawInterval), Timeout.InfiniteTimeSpan);
        }

        [ReactiveCommand()]
        void Pause() {
            // Toggles, so the same command also resumes playback.
            IsPlaying = !_isPlaying;
        }

        [ReactiveCommand()]
        void Stop() {
            // Rewinds time; the timer keeps running, so the next tick redraws the frame at time
            // zero.
            _iTime = 0;
            IsPlaying = false;
        }

        [ReactiveCommand()]
        void Snapshot() {
            if (_currentShader == null) {
                return;
            }

            // The name contains only the date. A second snapshot of the same shader on the same
            // day overwrites the first. The Documents folder is created when missing (on Linux
            // GetFolderPath gives "" for a missing one, and the file would land in the working folder).
            var filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), $"{_currentShader.Name}_{DateTime.Now:dd_MM_yyyy}.png");
            _bitmap?.Save(filename);
        }

        public void SetShader(LCShaders.ShaderViewModel shaderViewModel) {
            _currentShader = shaderViewModel;
            _currentShader.SetSize(CanvasWidth, CanvasHeight, _pixelFormat);
        }

        /// <summary>
        /// Event handler for timer.
        /// </summary>
        void OnDrawTimer(object? state) {

            // Keeps a frame from drawing while BuildBitmapData resizes the shader and swaps the
            // bitmap.
            using (_lock.EnterScope()) {
                if (!_disposing) {
                    DrawCore();
                    if (IsPlaying) {
                        _iTime += _drawInterval / 1000;
                        // E.g. _iTime 5.0 with Duration 2 gives an effect time of 1.0.
                        _effectTime = _iTime % Duration;
                    }

                    // Re-arming after the draw spaces frames by the interval plus the draw time;
                    // once disposing, nothing re-arms and the loop ends.
                    _drawTimer.Change(TimeSpan.FromMilliseconds(_drawInterval), Timeout.InfiniteTimeSpan);
                }
            }
        }

        void DrawCore() {
            if (_currentShader == null) {
                return;
            }
            _currentShader.UpdateUniforms();
            _fpsStopwatch.Restart();
            var pixels = _currentShader.DrawShader(_iTime, Duration, _effectTime);
            var elapsed = _fpsStopwatch.Elapsed;
            _durationAccumulator.Enqueue(elapsed.TotalMilliseconds);
            // Checked after enqueueing, so the queue holds at most 124 samples and is never empty
            // when averaged.
            if (_durationAccumulator.Count >= 125) {
                _durationAccumulator.Dequeue();
            }
            var average = TimeSpan.FromMilliseconds(_durationAccumulator.Average());
            Dispatcher.UIThread.Post(() => {
                InstanceDuration = elapsed;
                AverageDuration = average;
            });
            var bytesPerPixel = GlService.GetBytesPerPixel(_pixelFormat);
            var pixelsCount = pixels?.Length / bytesPerPixel;
            // Frames whose pixel count differs from the current bitmap are skipped; a 400x400
            // bitmap needs 160000 pixels.
            if (pixels != null && _bitmap != null && pixelsCount == _bitmapPixelsCount) {
                using (var framebuffer = _bitmap.Lock()) {
                    // Three-byte pixels are widened to the bitmap's four-byte Bgra8888 layout;
                    // four-byte pixels are copied as they are.
                    if (bytesPerPixel == 3) {                        
                        ConvertThroughPointer(pixelsCount!.Value, pixels, framebuffer.Address);
                    } else if (bytesPerPixel == 4) {
                        Marshal.Copy(pixels, 0, framebuffer.Address, pixels.Length); 
                    }
                    // The bitmap instance is unchanged, so the change is raised explicitly for
                    // bindings to redraw it.
                    Dispatcher.UIThread.Post(() => this.RaisePropertyChanged(nameof(Bitmap)));
                }
                
            }
        }

        void BuildBitmapData() {
            // Sizes outside the bounds are ignored and the previous bitmap stays in use.
            if (CanvasWidth < MinShaderCanvasWidth || CanvasHeight < MinShaderCanvasHeight || CanvasWidth > MaxShaderCanvasWidth || CanvasHeight > MaxShaderCanvasHeight) {
                return;
            }
            using (_lock.EnterScope()) {
                _currentShader?.SetSize(CanvasWidth, CanvasHeight, _pixelFormat);
                _bitmapPixelsCount =CanvasWidth*CanvasHeight;
                // Assigned to the field, not the property, so no change is raised until the next
                // drawn frame.
                _bitmap = new WriteableBitmap(new PixelSize(CanvasWidth, CanvasHeight), new Vector(96, 96), Avalonia.Platform.PixelFormat.Bgra8888);
            }
        }

        static unsafe void ConvertThroughPointer(int pixelCount, byte[] rgbData, nint rgbaData) {
            fixed (byte* rgbPtr = &rgbData[0]) {
                // Each pass reads four bytes at the three-byte pixel offset as an int; on a
                // little-endian machine the fourth byte lands in the high byte, and the OR
                // replaces it with an alpha of 0xff.
                for (int rgbaIndex = 0, rgbIndex = 0; rgbaIndex < pixelCount; rgbaIndex += 1, rgbIndex += 3) {
                    ((int*)rgbaData)[rgbaIndex] = *((int*)(rgbPtr + rgbIndex)) | unchecked((int)0xff000000);
                }
            }
        }


        /// <summary>
        /// Dispose instance.
        /// </summary>
        public void Dispose() {
            // Makes the next tick skip drawing and leave the timer unarmed.
            _disposing = true;
            // Waits two frame intervals, e.g. 80 ms at 25 fps, so a running tick can finish before
            // the timer is disposed.
            Thread.Sleep((int)(2 * _drawInterval));
            _drawTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            _drawTimer.Dispose();
        }
    }
}
