/*
 * Renders a scenario time range into an MP4 file. For each time step it fetches the scenario
 * frame, applies its lamp colors to the colors map, captures the active viewport and appends the
 * image to a temporary video, which is moved to the target folder afterwards. An optional
 * free-flight camera path from the project folder is loaded first and advanced at each step.
 * Resolution and Fps come from the registered settings, Cancel may be called from another thread
 * while Make runs, and progress is reported in percent through ProgressChanged.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Global;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Render;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Settings;
using AlbeDor.Model.Tools;
using NLog;
using System;
using System.IO;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System.Drawing;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.Model.VideoMaker
{
    public class VideoMaker : IVideoMaker
    {
        private readonly ILogicalTreeService _logicalTreeService;
        private readonly IColorsMap _colorsMap;
        private readonly SceneManager _sceneManager;
        private readonly IProjectManager _projectManager;
        private readonly ISettingsService _settingsService;
        private readonly VideoMakerSettings _settings;
        private volatile bool _isCancelRequested;

        public event EventHandler<int> ProgressChanged;
        
        public VideoMaker(ILogicalTreeService logicalTreeService, IColorsMap colorsMap, IProjectManager projectManager, ISettingsService settingsService)
        {
            _logicalTreeService = logicalTreeService ?? throw new ArgumentNullException(nameof(logicalTreeService));
            _colorsMap = colorsMap ?? throw new ArgumentNullException(nameof(colorsMap));
            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            
            // The default logical tree supplies the engine used for camera playback and screen
            // capture.
            _sceneManager = _logicalTreeService.GetLogicalTree(LogicalTreeType.Default);

            _settings = new VideoMakerSettings();
            // Registers a fresh settings object, then reads back whatever the service returns for
            // that type, which may hold stored values. If it returns null, Resolution and Fps keep
            // their defaults, and an Fps of 0 makes Make return at once.
            settingsService.Register(SettingsType.VideoMaker, _settings, "VideoMakerSettings");

            _settings = (VideoMakerSettings)_settingsService.GetSettings(SettingsType.VideoMaker);
            if (_settings != null)
            {
                Resolution = (RenderResolution)_settings.Resolution.Value;
                Fps = _settings.Fps.Value;
            }
        }
     
        public bool IsCanceled => _isCancelRequested;

        public RenderResolution Resolution { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Fps { get; set; }
        public void Make(Scenario scenario, long startTick, long endTick, string folderPath, string fileName = "Unnamed")
        {
            _isCancelRequested = false;
            success = false;

            long len = endTick - startTick;
            // The division by 1000 treats ticks as milliseconds and counts whole seconds only. For
            // example, 2500 ticks at 30 fps give 30 × 2 = 60 steps and timeStep 2500 / 60 = 41.
            // Any range shorter than 1000 gives 0 steps and returns without writing a file or
            // reporting progress.
            long steps = Fps * (len / 1000);
            if (steps == 0)
                return;
            long timeStep = len / steps;

            //путь к файлу свободного полета
            var filePathFlying = Path.Combine(_projectManager.ProjectPath, "FlyingCam.txt");
            //файл существует?
            var isFileExist = File.Exists(filePathFlying);
            if (isFileExist)
            {
                //загружаем траекторию свободной камеры
                _sceneManager.Engine.ActiveViewPort.FlyingCamLoad(filePathFlying);
            }
            // Frames go to a temporary file first, so the target file is replaced only after
            // writing ends.
            string filePath = GetFilePath(LCFileManager.TempFolder, "tempvideo");
            Size size = GetSize();

            // GetSize must run before this point because it also sets Width and Height, which each
            // capture uses.
            VideoWriter videoWriter = new VideoWriter(filePath, 0, VideoWriter.Fourcc('F', 'M', 'P', '4'), Fps, size, true);
            bool failed = false;

            try
            {
                for (long tick = startTick; tick < endTick; tick += timeStep)
                {
                    if (_isCancelRequested)
                        break;
                    // Ticks without a frame, and failed captures, add no image, so the video can
                    // be shorter than the time range.
                    if (scenario.TryGetFrame(tick, out var frame))
                    {
                        if (isFileExist)
                        {
                            _sceneManager.Engine.ActiveViewPort.FlyingCamTick(tick);
                        }
                        _colorsMap.SetColors(frame.LampColorsMap, true);
                        _colorsMap.Refresh();
                        using (var bitmap = _sceneManager.Engine.GetActiveViewportSceneScreenCapture(Width, Height))
                        {
                            if (bitmap == null)
                                continue;
                            // Converts the captured bitmap to an Emgu BGR image, the form
                            // VideoWriter.Write takes.
                            using (Image<Bgr, byte> image = bitmap.ToImage<Bgr, byte>())
                                videoWriter.Write(image);
                        }
                    }
                    // Percent of the range covered so far: at start+1230 in a 2500-tick range it
                    // gives 49.
                    var progress = ((int)(((tick - startTick) * 100) / len));

                    InvokeProgressChanged(progress);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, and the file written so far is not moved
                // below.
                LogManager.GetCurrentClassLogger().Error(ex.Message);
                failed = true;
            }
            finally
            {
                // Disposing the writer finalizes the file, and this must happen before the move
                // below.
                videoWriter.Dispose();
            }

            // A cancelled run is not marked failed, so its partial video is still moved and
            // success is set to true.
            if (!failed && File.Exists(filePath))
            {
                // Replaces any existing file with the same name.
                File.Move(filePath, GetFilePath(folderPath, fileName), true);

                success = true;
            }

            // Sent even after failure or cancellation, so listeners see 100 at the end of every
            // run that passed the step check.
            InvokeProgressChanged(100);
        }

        Size GetSize()
        {
            // Values without a case fall back to 1024x768.
            switch (Resolution)
            {
                case RenderResolution.Res800x480:
                    Width = 800;
                    Height = 480;
                    break;
                case RenderResolution.Res1024x768:
                    Width = 1024;
                    Height = 768;
                    break;
                case RenderResolution.Res1280х1024:
                    Width = 1280;
                    Height = 1024;
                    break;
                case RenderResolution.Res1280х720:
                    Width = 1280;
                    Height = 720;
                    break;
                case RenderResolution.Res1920х1080:
                    Width = 1920;
                    Height = 1080;
                    break;
                default:
                    Width = 1024;
                    Height = 768;
                    break;
            }
            return new Size(Width, Height);
        }

        public string GetFilePath(string folderPath, string fileName)
        {
            return Path.Combine(folderPath, $"{fileName}.mp4");
        }

        private void InvokeProgressChanged(int progress)
        {
            ProgressChanged?.Invoke(this, progress);
        }

        public void Cancel()
        {
            // The loop checks this flag before each step, and volatile makes the change visible
            // across threads. Make clears it when it starts, so a Cancel issued before Make has no
            // effect.
            _isCancelRequested = true;
        }

        public bool success { get; set; } = false;       
    }
}
