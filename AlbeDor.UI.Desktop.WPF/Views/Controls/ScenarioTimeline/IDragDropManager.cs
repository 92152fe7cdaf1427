namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline
{
    /// <summary>
    /// What the grid reads of a running drag to draw the dragged items.
    /// </summary>
    interface IDragDropManager
    {
        int CurrentDraggingRow { get; }

        TimelineItemControl[] GetDrag();

        bool AnyDrag();
    }
}
