/*
 * Holds the application-wide preferences as typed params: recent and favourite lists, locale,
 * autosave, viewport and preview options, resource folder paths, transform steps, selection
 * display, frame rate, logging and window options. The constructor creates each param with a
 * display name, taken from the UI resource strings or given as a literal, and a second argument
 * that is usually the property name. It then registers the params in the inherited List, assigns
 * their defaults through ToDefault and calls SubscriptionChanges. UpdateSettingsTitle can be
 * called later to reload some of the display names.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;

namespace AlbeDor.Model.Settings;

/// <summary>
/// Application-wide preferences, kept at SettingsLocation.Application rather than inside a project.
/// Every param is built in the constructor, registered in List and then given its default.
/// </summary>
public class ApplicationSettings : BaseSetting
{
    /// <summary>
    /// Order matters here: every param must exist before List.AddRange and ToDefault use it, and
    /// ToDefault runs before SubscriptionChanges, so the default assignments are made before that
    /// call.
    /// </summary>
    public ApplicationSettings()
    {
        Location = SettingsLocation.Application;
        // Recent holds at most 20 entries through LimitCount, while the luminary and shader lists
        // below allow 100.
        Recent = new ListStringParam(AlbeDor.UI.Strings.Resources.Recent, nameof(Recent))
        {
            LimitCount = 20,
        };
        RecentLuminaries = new ListStringParam("RecentLuminaries", nameof(RecentLuminaries))
        {
            LimitCount = 100,
        };
        FavouritesLuminaries = new ListStringParam("FavouritesLuminaries", nameof(FavouritesLuminaries))
        {
            LimitCount = 100,
        };
        SelectedLocale = new StringParam(AlbeDor.UI.Strings.Resources.Language, nameof(SelectedLocale));
        // The second argument is the literal "AutoSavePriod" rather than nameof(AutoSavePeriod),
        // so renaming the property does not change it. The range runs from 0 to 1440 * 60 =
        // 86,400, and ToDefault sets 300.
        AutoSavePeriod = new IntParam(AlbeDor.UI.Strings.Resources.AutoSavePeriod, "AutoSavePriod")
        {
            Maximum = 1440 * 60,
            Minimum = 0,
        };
        // Takes values of ViewportsLayoutType, and ToDefault picks OnePane.
        DefaultViewPortLayout = new EnumParam(AlbeDor.UI.Strings.Resources.ViewPortType, nameof(DefaultViewPortLayout),
            typeof(ViewportsLayoutType));
            Preview3DObjectsEnabled = new BoolParam(AlbeDor.UI.Strings.Resources.Preview, nameof(Preview3DObjectsEnabled));
            ProjectsFolderPath =
                new StringParam(AlbeDor.UI.Strings.Resources.DefaultProjectFolderPath, nameof(ProjectsFolderPath));
            LastOpenedProjectFolderPath = new StringParam("LastOpenedProjectFolderPath", nameof(LastOpenedProjectFolderPath));
            
            ImagesResourcesFolderPath = new StringParam("ImagesResourcesFolderPath", nameof(ImagesResourcesFolderPath));
            VideosResourcesFolderPath = new StringParam("VideosResourcesFolderPath", nameof(VideosResourcesFolderPath));
            ModelsResourcesFolderPath = new StringParam("ModelsResourcesFolderPath", nameof(ModelsResourcesFolderPath));
            IesResourcesFolderPath = new StringParam("IesResourcesFolderPath", nameof(IesResourcesFolderPath));
            ShowControlsGuideAtStartup = new BoolParam("ShowControlsGuideAtStartup", nameof(ShowControlsGuideAtStartup));
            FavouriteShaders = new ListStringParam("FavouriteShaders", nameof(FavouriteShaders))
            {
                LimitCount = 100,
            }; ;
            RotateStepEnabled = new BoolParam("RotateStepEnabled", nameof(RotateStepEnabled));
            // The slider runs from 0 to 360 and is paired with RotateStepEnabled; ToDefault sets
            // the flag to false and the step to 0.
            RotateStep = new FloatParam(AlbeDor.UI.Strings.Resources.Settings_ObjectRotateStep, nameof(RotateStep),
                ControlParamEnum.Slider)
            {
                Maximum = 360,
                Minimum = 0,
            };
            TranslateStepEnabled = new BoolParam("TranslateStepEnabled", nameof(TranslateStepEnabled));
            // The slider runs from 0 to 100 and is paired with TranslateStepEnabled; it is reset
            // the same way as the rotate step.
            TranslateStep = new FloatParam(AlbeDor.UI.Strings.Resources.Settings_ObjectTranslateStep, nameof(TranslateStep),
                ControlParamEnum.Slider)
            {
                Maximum = 100,
                Minimum = 0,
            };
            SelectionOutliningEnabled = new BoolParam(AlbeDor.UI.Strings.Resources.Outlining, nameof(SelectionOutliningEnabled));
            SelectionBoundingBoxEnabled = new BoolParam(AlbeDor.UI.Strings.Resources.BoundingBox, nameof(SelectionBoundingBoxEnabled));
            // Bounded from 1 to 60, so the frame rate cannot be zero; ToDefault sets 25.
            Fps = new IntParam(AlbeDor.UI.Strings.Resources.VideoMaker_VideoFps, nameof(Fps))
            {
                Maximum = 60,
                Minimum = 1
            };
            SelectedLogLevel = new EnumParam(AlbeDor.UI.Strings.Resources.Logging, nameof(SelectedLogLevel),
                typeof(LogLevelEnum));
            IdleMode = new BoolParam(AlbeDor.UI.Strings.Resources.ApplicationSettings_IdleMode, nameof(IdleMode));
            IsScheduleLock = new BoolParam("Block Schedule", nameof(IsScheduleLock));
            License = new StringParam("License", nameof(License));
            IsAcrylicWindow = new BoolParam("IsAcrylicWindow", nameof(IsAcrylicWindow));
            // Registers all 27 properties, so each of them is in List, in the order of this array.
            List.AddRange(new UniParam[]
            {
                Recent,
                RecentLuminaries,
                FavouritesLuminaries,
                SelectedLocale,
                AutoSavePeriod,
                DefaultViewPortLayout,
                Preview3DObjectsEnabled,
                ProjectsFolderPath,
                LastOpenedProjectFolderPath,
                ImagesResourcesFolderPath,
                VideosResourcesFolderPath,
                ModelsResourcesFolderPath,
                IesResourcesFolderPath,
                ShowControlsGuideAtStartup,
                RotateStepEnabled,
                RotateStep,
                TranslateStepEnabled,
                TranslateStep,
                SelectionOutliningEnabled,
                SelectionBoundingBoxEnabled,
                License,
                Fps,
                SelectedLogLevel,
                IdleMode,
                IsScheduleLock,
                FavouriteShaders,
                IsAcrylicWindow,
            });
            
            ToDefault();
            SubscriptionChanges();
    }

    #region Declaration
    /// <summary>
    /// The properties are get-only, so each param object is created once in the constructor;
    /// settings change through each param's Value, not by replacing the param.
    /// </summary>
    public BoolParam IsAcrylicWindow { get; }
    // Settings
    public BoolParam RotateStepEnabled { get; }
    public FloatParam RotateStep { get; }
    
    public BoolParam TranslateStepEnabled { get; }
    public FloatParam TranslateStep { get; }

    public ListStringParam Recent { get; }
    public ListStringParam RecentLuminaries { get; }
    public ListStringParam FavouritesLuminaries { get; }
    public ListStringParam FavouriteShaders { get; }
    public StringParam SelectedLocale { get; }
    public IntParam AutoSavePeriod { get; }
    public EnumParam DefaultViewPortLayout { get; }
    public BoolParam Preview3DObjectsEnabled { get; }
    public StringParam ProjectsFolderPath { get; }
    public StringParam ImagesResourcesFolderPath { get; }
    public StringParam VideosResourcesFolderPath { get; }
    public StringParam ModelsResourcesFolderPath { get; }
    public StringParam LastOpenedProjectFolderPath { get;}
    public StringParam IesResourcesFolderPath { get;}
    public BoolParam SelectionOutliningEnabled { get;}
    public BoolParam SelectionBoundingBoxEnabled { get;}
    public BoolParam ShowControlsGuideAtStartup { get; }
    public StringParam License{ get; }
    public IntParam Fps{ get; }
    public EnumParam SelectedLogLevel { get; }
    public BoolParam IdleMode { get; }
    public BoolParam IsScheduleLock { get; }


    #endregion
        
    /// <summary>
    /// Folder paths come from static members of LCFileManager, and the last opened folder starts at
    /// the samples path. Recent, RecentLuminaries, FavouritesLuminaries, FavouriteShaders and
    /// License are not assigned here.
    /// </summary>
    public override void ToDefault()
    {
        SelectedLocale.Value = "en";
        AutoSavePeriod.Value = 300;
        DefaultViewPortLayout.Value = ViewportsLayoutType.OnePane;
        Preview3DObjectsEnabled.Value = true;
        ProjectsFolderPath.Value = AlbeDor.Global.LCFileManager.DefaultProjectsPath;
        LastOpenedProjectFolderPath.Value = AlbeDor.Global.LCFileManager.SamplesProjectsPath;
        
        ImagesResourcesFolderPath.Value = AlbeDor.Global.LCFileManager.DefaultImagesResourcesFolderPath;
        VideosResourcesFolderPath.Value = AlbeDor.Global.LCFileManager.DefaultVideosResourcesFolderPath;
        ModelsResourcesFolderPath.Value = AlbeDor.Global.LCFileManager.DefaultModelsResourcesFolderPath;
        // Unlike the image, video and model folders, the IES folder has no default path and starts
        // as an empty string.
        IesResourcesFolderPath.Value = string.Empty;
        RotateStepEnabled.Value = false;
        RotateStep.Value = 0;
        TranslateStepEnabled.Value = false;
        TranslateStep.Value = 0;
        ShowControlsGuideAtStartup.Value = true;
        SelectionOutliningEnabled.Value = true;
        SelectionBoundingBoxEnabled.Value = true;
        Fps.Value = 25;
        SelectedLogLevel.Value = LogLevelEnum.Info;
        IdleMode.Value = false;
        IsScheduleLock.Value = false;
        IsAcrylicWindow.Value = true;
    }

    /// <summary>
    /// Reads the display names of five params again from the resource strings and leaves their
    /// values alone. The other params keep the name they were given in the constructor.
    /// </summary>
    public void UpdateSettingsTitle()
    {
        RotateStep.Name = AlbeDor.UI.Strings.Resources.Settings_ObjectRotateStep;
        TranslateStep.Name = AlbeDor.UI.Strings.Resources.Settings_ObjectTranslateStep;
        SelectionOutliningEnabled.Name = AlbeDor.UI.Strings.Resources.Outlining;
        SelectionBoundingBoxEnabled.Name = AlbeDor.UI.Strings.Resources.BoundingBox;
        Fps.Name = AlbeDor.UI.Strings.Resources.VideoMaker_VideoFps;
    }
}
