/*
 * Commands for a tree context menu: adding, selecting, visibility, editing, grouping, clustering,
 * replacing and CreateLumSurface.
 */
namespace AlbeDor.ViewModel.Rooms;
public enum TreeContextMenuCmd
{
    AddTo,
    Select,
    Hide,
    Freeze,
    Collapse,
    Isolate,
    Clone,
    Copy,
    Cut,
    Paste,
    Rename,
    Delete,
    ShowScenariosWindow,
    StorageSelection,
    DeleteLampsGroup,
    Group,
    Cluster,
    Replace,
    CreateLumSurface,
}
