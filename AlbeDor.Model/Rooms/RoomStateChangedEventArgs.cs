/*
 * Flags telling ManipTypeSelLevelChanged handlers which of the two values SetValues changed.
 */
using System;

namespace AlbeDor.Model.Rooms;

public class RoomStateChangedEventArgs : EventArgs {
    public bool ManipulationTypeChanged { get; set; }
    public bool IsPivotSelectionChanged { get; set; }
}
