/*
 * Icon keys for toolbar buttons. Several members come in pairs, such as LightOn and LightOff,
 * SensorsZoneShow and SensorsZoneHide, and Plugged and UnPlugged. None is zero and the rest number
 * upward in order, so inserting a member changes the numeric value of every member after it.
 */
namespace AlbeDor.ViewModel.Enums;

public enum MainToolbarIcons
{
    None,
    Add,
    Alarm,
    AmbientLight,
    Attach,
    Dimension,
    Radial,
    Step,
    Grid,
    IsolateOff,
    IsolateOn,
    LightOff,
    LightOn,
    LightTarget,
    Magnification,
    Move,
    PathAdd,
    PathApply,
    PathCancel,
    PathAll,
    Pivot,
    RealMode,
    Redo,
    Rotate,
    Scale,
    SelectPart,
    SelectVisible,
    SelectWhole,
    Select,
    SensorsZoneHide,
    SensorsZoneShow,
    SensorsZoneShowOnMouseMove,
    StartSimulate,
    StopSimulate,
    Undo,
    VirtualSpace,
    ClusterLevel,
    InstanceLevel,
    RadialAngle,
    LightZoneHide,
    LightZoneSelected,
    LightZoneShow,
    CenterPivot,
    CenterSelection,

    /// <summary>
    /// Document and page icons follow: print, create, export, fit, paging and zoom.
    /// </summary>
    DocPrint,

    DocCreate,
    DocExport,

    FitWidth,
    FitPage,

    NextPage,
    PrevPage,

    Zoom100,
    ZoomIn,
    ZoomOut,

    /// <summary>
    /// Screenshot, colour, lighting, video, device and scheduler icons come next.
    /// </summary>
    ScreenshotLC,
    ScreenshotRT,

    FakeColorsOn,
    FakeColorsOff,

    LightSelected,
    Ruler,

    MakeVideo,

    Plugged,
    UnPlugged,

    RefreshAddressMap,
    RunScheduler,
    RealtimeSettings,

    HighlightLampFirstPixel,

    /// <summary>
    /// Application icons for several application kinds, then add-from-library and model import.
    /// </summary>
    ApplicationIcon,

    PlayerApplicationIcon,

    ControlApplicationIcon,

    AddFromLib,

    ImportModel,

    VisualizerApplicationIcon
}
