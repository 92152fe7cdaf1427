/*
 * Carries the options for a tree: the room and entity types it covers, plus icon, column and
 * sorting switches that all default to on except the add column.
 */
using AlbeDor.Model.Rooms;
using System;

namespace AlbeDor.ViewModel.Controls.TreeViewModel;

using Rooms = AlbeDor.Model.Rooms.Rooms;

public class TreeSettings
{
    /// <summary>
    /// Room and Types are fixed at construction, while the switches stay settable afterwards.
    /// </summary>
    public TreeSettings(Rooms type, Type[] types, bool showFreezeColumn = true, bool showVisibleColumn = true, bool showIcons = true, bool showAddColumn = false, bool isSorted = true)
    {
        ShowEntityIcons = showIcons;
        IsSortable = isSorted;
        ShowFreezeColumn = showFreezeColumn;
        ShowVisibleColumn = showVisibleColumn;
        ShowAddColumn = showAddColumn;
        Room = type;
        Types = types;
    }

    public bool ShowEntityIcons { get; set; }
    public bool ShowFreezeColumn { get; set; }
    public bool ShowVisibleColumn { get; set; }
    public bool ShowAddColumn { get; set; }
    public bool IsSortable { get; set; }

    public Rooms Room { get; }

    public Type[] Types { get; }
}
