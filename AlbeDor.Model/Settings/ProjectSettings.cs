/*
 * Holds the settings saved with a project: scene size, room type, active viewport, light switches,
 * grid visibility, resource and texture folders, saved colors and a signal level. The constructor
 * builds the params, registers most of them in List and applies ToDefault. It then hooks the
 * Changed event of a chosen subset to OnChange through SubscribeParams, in place of
 * SubscriptionChanges. SchedulerRunning is created but never added to List.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;

namespace AlbeDor.Model.Settings;

/// <summary>
/// Per-project scene and lighting options, stored inside the project
/// (SettingsLocation.Project) rather than with the application preferences.
/// </summary>
public class ProjectSettings : BaseSetting
{
    public const string Name = "ProjectSettings";
    public ProjectSettings()
    {
        Location = SettingsLocation.Project;
        // Width and length share the slider range of 10 to 50000, and both default to 10000.
        SceneWidth = new IntParam(AlbeDor.UI.Strings.Resources.Settings_SceneWidth, nameof(SceneWidth),
            ControlParamEnum.Slider)
        {
            Maximum = 50000,
            Minimum = 10,
        };
        SceneLength = new IntParam(AlbeDor.UI.Strings.Resources.Settings_SceneLength, nameof(SceneLength),
            ControlParamEnum.Slider)
        {
            Maximum = 50000,
            Minimum = 10,
        };
        // Uses its own property name as the display name and has only a lower bound of 1, which is
        // also its default.
        RoomType = new IntParam(nameof(RoomType), nameof(RoomType))
        {
            Minimum = 1,
        };
        // The active viewport index runs from 0 to 11, and ToDefault sets 1.
        ActiveViewPort = new IntParam(AlbeDor.UI.Strings.Resources.ViewPortType, nameof(ActiveViewPort))
        {
            Minimum = 0,
            Maximum = 11,
        };
        AmbientAndDirectionalLightOnOff = new EnumParam(nameof(AmbientAndDirectionalLightOnOff),
            nameof(AmbientAndDirectionalLightOnOff), typeof(AmbientAndDirectionalLight));
        LightOnOff = new EnumParam(nameof(LightOnOff), nameof(LightOnOff), typeof(Light));
        Grid3DVisibility = new BoolParam(nameof(Grid3DVisibility), nameof(Grid3DVisibility));
        VisualizationResourcesFolderPath = new StringParam(nameof(VisualizationResourcesFolderPath),
            nameof(VisualizationResourcesFolderPath));
        
        // Built with 12 as its third argument; ToDefault empties it with Clear instead of
        // assigning a Value.
        SavedColors = new StringArrayParam(nameof(SavedColors), nameof(SavedColors), 12);
        // Bounded from 0 to 1, and ToDefault sets the top of that range.
        SignalLevel = new FloatParam(AlbeDor.UI.Strings.Resources.SignalLevel, nameof(SignalLevel))
        {
            Minimum = 0,
            Maximum = 1,
        };
        DiffuseTextureFolderPath = new StringParam(nameof(DiffuseTextureFolderPath), nameof(DiffuseTextureFolderPath));
        OpacityTextureFolderPath = new StringParam(nameof(OpacityTextureFolderPath), nameof(OpacityTextureFolderPath));
        SchedulerRunning = new BoolParam(nameof(SchedulerRunning), nameof(SchedulerRunning));
        // SchedulerRunning is left out of this array, unlike every other param built above.
        List.AddRange(new UniParam[]
        {
            SceneWidth,
            SceneLength,
            RoomType,
            ActiveViewPort,
            AmbientAndDirectionalLightOnOff,
            LightOnOff,
            Grid3DVisibility,
            VisualizationResourcesFolderPath,
            SavedColors,
            SignalLevel,
            DiffuseTextureFolderPath,
            OpacityTextureFolderPath,
        });
        ToDefault();
        SubscribeParams();
    }
    
    public BoolParam SchedulerRunning { get; }
    public StringArrayParam SavedColors { get; }
    public IntParam SceneWidth { get; }
    public IntParam SceneLength { get; }
    public IntParam RoomType { get; }
    
    public IntParam ActiveViewPort { get; }
    
    public EnumParam AmbientAndDirectionalLightOnOff { get;}
    
    public EnumParam LightOnOff { get; }
    
    public BoolParam Grid3DVisibility { get; }
    public StringParam VisualizationResourcesFolderPath { get; }
    public StringParam DiffuseTextureFolderPath { get; }
    public StringParam OpacityTextureFolderPath { get; }
    public FloatParam SignalLevel { get; }

    /// <summary>
    /// Adds OnChange to the Changed event of ten params. RoomType, ActiveViewPort and
    /// SchedulerRunning are not in this list, so this method routes none of their changes to
    /// OnChange. Each call adds one more handler for each param.
    /// </summary>
    protected void SubscribeParams()
    {
        new List<UniParam>
        {
            SceneWidth,
            SceneLength,
            AmbientAndDirectionalLightOnOff,
            LightOnOff,
            Grid3DVisibility,
            VisualizationResourcesFolderPath,
            SavedColors,
            SignalLevel,
            DiffuseTextureFolderPath,
            OpacityTextureFolderPath,
        }.ForEach(param =>
        {
            param.Changed += OnChange;
        });
    }

    /// <summary>
    /// Resets scene size, room type, viewport, lighting, grid, signal level and saved colors. The
    /// folder paths and SchedulerRunning are not assigned here.
    /// </summary>
    public override void ToDefault()
    {
        SceneWidth.Value = 10000;
        SceneLength.Value = 10000;
        RoomType.Value = 1;
        ActiveViewPort.Value = 1;
        AmbientAndDirectionalLightOnOff.Value = AmbientAndDirectionalLight.On;
        LightOnOff.Value = Light.On;
        Grid3DVisibility.Value = true;
        SignalLevel.Value = 1;
        SavedColors.Clear();
    }
}
