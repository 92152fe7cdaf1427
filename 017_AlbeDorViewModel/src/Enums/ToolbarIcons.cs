using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlbeDor.ViewModel.Enums;
/// <summary>
/// Icon keys of tree and panel toolbars; names such as Screeshot and MagnifyIncreace are keys and
/// must stay spelled as they are.
/// </summary>
public enum ToolbarIcons
{
    None,
    /// <summary>
    /// No icon: toolbars show the caption instead (CustomToolbar).
    /// </summary>
    Default = None,
    Sensor,
    Lamp,
    Cluster,
    Camera,
    RadialCluster,
    Spline,
    Group,
    StoredSelection,
    SceneEntity,
    AddressGroups,
    Path,
    Raster,
    AddressLamp,
    Layer,
    ActiveLayer,
    MiniLock,

    /// <summary>
    /// Scenario tree entries, matching the TreeIcons scenario group.
    /// </summary>
    Scenario,
    Unit,
    Task,
    Track,
    Effect,

    /// <summary>
    /// Button icons follow from here.
    /// </summary>
    Up,
    Down,
    Left,
    Right,
    Play,
    Pause,
    OrderUp,
    OrderDown,
    Expand,
    Collapse,
    Lock,
    UnLock,
    Visible,
    Hidden,
    Find,
    Close,
    Filter,
    Freeze,
    Unfreeze,
    Selection,
    SelectionOff,
    Rename,
    Add,
    Remove,
    Camera1,
    AddCamera,
    Cut,
    Copy,
    Paste,
    Screeshot,
    Reset,
    ChangeClusterType,
    RotateLeft,
    RotateRight,
    Rotate180,
    Fit,
    FlipVertical,
    FlipHorizontal,
    RegularRaster,
    ProjectionRaster,
    Check,
    MagnifyReduce,
    MagnifyIncreace,
    List,
    PlaylistPlus,
    PlaylistMinus,
    UpArrow,
    DownArrow,
    LeftArrow,
    RightArrow,
    SkipBackward,
    Backward,
    SkipForward,
    Forward,
    NewProject,
    OpenProject,
    Save,
    Minus,
    AddLayer,
    AddToLayer,
    SetLayerAsActive,
    Import,
    TestingLab,
    Delete,
    ZoomToSelect
}
