/*
 * Presents a video effect in the property grid. It lists video files from the project's scenarios
 * folder and shows the file's duration and resolution. Start and end points are shown and edited
 * as times, while the model stores them as frame numbers. A FilmParams object loaded from the
 * chosen file supplies the frame rate and maximum frame for those conversions and for the slider
 * ranges; it is reloaded whenever the model's file path differs. Every edit goes through
 * HistoryCommandBuilder.Current.AviEffectChange with file, start, end and fit values together, and
 * model change events are turned back into property notifications.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Services;
using AlbeDor.ViewModel.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace AlbeDor.ViewModel.PropertyGridItems.Effects
{
    public class AviEffectVM<T> : BaseMediaEffectVM<T> where T : Avi
    {
        private FilmParams _filmParams;
        /// <summary>
        /// Extensions offered in the file list; the base method joins them with ';' before querying
        /// the folder.
        /// </summary>
        readonly string[] _fileExtensions = { ".avi", ".mp4", ".mov" };
        public AviEffectVM(T model, ISettingsService settingsService, IInteractionService interactionService, IProjectManager projectManager) :
            base(model, settingsService, interactionService, projectManager)
        {
            // Each model event subscribed here re-notifies its grid property, so changes applied
            // through the history commands show up in the grid; Dispose removes the same six
            // handlers.
            model.FromFrameChanged += Model_FromFrameChanged;
            model.ToFrameChanged += Model_ToFrameChanged;
            model.FitToRasterChanged += Model_FitToRasterChanged;
            model.CanvasSizeChanged += ModelOnCanvasSizeChanged;
            model.CanvasOffsetChanged += ModelOnCanvasOffsetChanged;
            model.UseRasterSizeChanged += ModelOnUseRasterSizeChanged;
        }

        /// <summary>
        /// Rebuilt on every read: scans the scenarios folder for the extensions above and maps each
        /// file name to itself.
        /// </summary>
        public Dictionary<string, string> ItemSource =>
            GetFilesFromResourceFolderByExtension(_fileExtensions);

        /// <summary>
        /// Unlike the canvas size and offset handlers, this one refreshes the whole grid as well as
        /// notifying the property.
        /// </summary>
        private void ModelOnUseRasterSizeChanged(object? sender, EventArgs e)
        {
            DoRefresh();
            NotifyPropertiesChanged(nameof(UseRasterSizeForCanvas));
        }

        private void ModelOnCanvasOffsetChanged(object? sender, EventArgs e)
        {
            NotifyPropertiesChanged(nameof(CanvasOffset));
        }

        private void ModelOnCanvasSizeChanged(object? sender, EventArgs e)
        {
            NotifyPropertiesChanged(nameof(CanvasSize));
        }

        public override string LastOpenedResourcesFolderPath
        {
            get => ApplicationSettings.VideosResourcesFolderPath.Value;
            set => ApplicationSettings.VideosResourcesFolderPath.Value = value;
        }

        /// <summary>
        /// Shown in time units rather than frames: the model frame is divided by the film rate. At
        /// rate 25, frame 50 reads as 2.0; writing 3.23 gives 80.75, which SetFrameParams truncates
        /// to frame 80.
        /// </summary>
        public float FromFrame
        {
            get => Model.FromFrame / _filmParams.Rate;
            set => SetFrameParams(value * _filmParams.Rate, Model.ToFrame, Model.FitToRaster);
        }
        public float ToFrame
        {
            get => Model.ToFrame / _filmParams.Rate;
            set => SetFrameParams(Model.FromFrame, value * _filmParams.Rate, Model.FitToRaster);
        }

        /// <summary>
        /// The CanvasOffset description reads FitToRaster when it is built, so the grid is
        /// refreshed after the change is recorded.
        /// </summary>
        public bool FitToRaster
        {
            get => Model.FitToRaster;
            set
            {
                SetFrameParams(Model.FromFrame, Model.ToFrame, value);
                DoRefresh();
            }
        }

        /// <summary>
        /// Text of the full duration held by the loaded film parameters, independent of the chosen
        /// start and end points.
        /// </summary>
        public string AviFileDuration => $"{_filmParams.FullDuration}";

        public override void Dispose()
        {
            base.Dispose();
            Model.FromFrameChanged -= Model_FromFrameChanged;
            Model.ToFrameChanged -= Model_ToFrameChanged;
            Model.FitToRasterChanged -= Model_FitToRasterChanged;
            Model.CanvasSizeChanged -= ModelOnCanvasSizeChanged;
            Model.CanvasOffsetChanged -= ModelOnCanvasOffsetChanged;
            Model.UseRasterSizeChanged -= ModelOnUseRasterSizeChanged;
        }

        /// <summary>
        /// Empty or whitespace names are ignored. Film parameters are loaded from the file in the
        /// scenarios folder before anything is recorded; if that load throws, the error is logged
        /// and shown and the model keeps its previous file.
        /// </summary>
        protected override void SetFileName(string fileName)
        {

            if (string.IsNullOrWhiteSpace(fileName))
                return;

            var scenarioURI = Path.Combine(LCFileManager.GetScenariosFolderPath(ProjectManager.GetProjectPath()), fileName);

            try
            {
                _filmParams = new(scenarioURI);
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
                InteractionService.ShowErrorBox(Resources.MediaFeaurePackException, Resources.Error);
                return;
            }

            // The current start, end and fit values are carried over unchanged into the history
            // entry for the new file.
            HistoryCommandBuilder.Current.AviEffectChange(Model, fileName, Model.FromFrame, Model.ToFrame, Model.FitToRaster);
            NotifyPropertyChanged(nameof(VideoResolution));
        }

        public string VideoResolution => $"{Model.VideoWidth}x{Model.VideoHeight}";

        /// <summary>
        /// Film parameters are refreshed first because the slider maxima and duration text built
        /// below read them.
        /// </summary>
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            UpdateFilmParams();
            var listResult = base.GetStandardPropertyColl();

            listResult.Add(new()
            {
                PropertyName = nameof(CanvasSize),
                Control = ControlEnum.IntPointControl,
                DisplayName = Resources.EffectCanvasSize,
                Category = Resources.General,
                IsEnabled = false
            });

            // The offset can be edited only while FitToRaster is off.
            listResult.Add(new()
            {
                PropertyName = nameof(CanvasOffset),
                Control = ControlEnum.IntPointControl,
                DisplayName = Resources.EffectCanvasOffset,
                Category = Resources.General,
                IsEnabled = !FitToRaster
            });

            var lstOwnProps = GetOwnPropertyColl();
            listResult.AddRange(lstOwnProps);
            return listResult;
        }

        protected override List<ControlDescription> GetDialogPropertyColl()
        {
            var listResult = base.GetDialogPropertyColl();
            var lstOwnProps = GetOwnPropertyColl();
            listResult.AddRange(lstOwnProps);
            return listResult;
        }

        /// <summary>
        /// Shared by the standard and dialog lists. The slider range is the film length in time
        /// units, stepped in tenths: MaxFrame 1000 at rate 25 gives a maximum of 40. The fit
        /// checkbox is disabled when the model reports a small canvas.
        /// </summary>
        private List<ControlDescription> GetOwnPropertyColl()
        {
            var ownPropertyDescriptions = new List<ControlDescription>
            {
                new()
                {
                    PropertyName = nameof(FileName),
                    DisplayName = Resources.FileName,
                    Control = ControlEnum.ComboBoxLoadFile,
                    ItemSource = ItemSource,
                    Action = SelectFile,
                    Category = Resources.General
                },

                new()
                {
                    PropertyName = nameof(AviFileDuration),
                    DisplayName = Resources.AviFileDuration,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = Resources.General
                },
                 new()
                {
                    PropertyName = nameof(VideoResolution),
                    DisplayName = Resources.VideoMaker_VideoResolution,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = false,
                    Category = Resources.General
                },
                new()
                {
                    PropertyName = nameof(FromFrame),
                    DisplayName = Resources.FromFrame,
                    Control = ControlEnum.Slider,
                    Minimum = 0,
                    Maximum = MathF.Round(_filmParams.MaxFrame / _filmParams.Rate),
                    TickFrequency = 0.1f,
                    Mask = "g1",
                    Category = Resources.General
                },
                new()
                {
                    PropertyName = nameof(ToFrame),
                    DisplayName = Resources.ToFrame,
                    Control = ControlEnum.Slider,
                    Minimum = 0,
                    Maximum = MathF.Round(_filmParams.MaxFrame / _filmParams.Rate),
                    TickFrequency = 0.1f,
                    Mask = "g1",
                    Category = Resources.General
                },
                new()
                {
                    PropertyName = nameof(FitToRaster),
                    DisplayName = Resources.FitToRaster,
                    Control = ControlEnum.CheckBox,
                    Category = Resources.General,
                    IsEnabled = !Model.IsSmallCanvas
                },
            };

            return ownPropertyDescriptions;
        }

        private void Model_ToFrameChanged(object? sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(ToFrame));
        }

        private void Model_FromFrameChanged(object? sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(FromFrame));
        }

        private void Model_FitToRasterChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(FitToRaster));
        }

        /// <summary>
        /// Truncates the frame values toward zero and records one history entry holding all three
        /// values plus the current file name.
        /// </summary>
        private void SetFrameParams(float newFromFrame, float newToFrame, bool fitToRaster)
        {
            HistoryCommandBuilder.Current.AviEffectChange(Model, Model.FileName, (int)newFromFrame, (int)newToFrame, fitToRaster);
        }

        /// <summary>
        /// Milliseconds between two frames, at least 1000 while the rate is positive and 0
        /// otherwise. At rate 25, frames 0 to 50 give 50000 / 25 = 2000; frames 0 to 20 give 800,
        /// raised to 1000.
        /// </summary>
        private long CalculateDuration(int fromFrame, int toFrame)
        {
            if (_filmParams.Rate > 0)
            {
                var duration = (long)Math.Round((double)((toFrame - fromFrame) * 1000 / _filmParams.Rate), 1);

                return Math.Max(duration, 1000);
            }
            return 0;
        }

        /// <summary>
        /// Reloads only when the model's path differs from the path the current parameters came
        /// from, so rebuilding the grid does not reopen an unchanged file.
        /// </summary>
        private void UpdateFilmParams()
        {
            if (_filmParams.FullFileName != Model.FullFilePath)
            {
                _filmParams = new FilmParams(Model.FullFilePath);
            }
        }

        /// <summary>
        /// An empty dialog result means nothing was chosen; any other path goes to the base class,
        /// which copies the file into the scenarios folder when needed.
        /// </summary>
        private void SelectFile()
        {
            var result = InteractionService.ShowNewOpenFileDialog(Resources.FileDialog_video_filter, LastOpenedResourcesFolderPath);

            if (!result.Equals(string.Empty))
                OnNewFileSelected(result);
        }
    }
}
