namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline
{
    /// <summary>
    /// What the grid reads of a running move to draw the moved items and the border being dragged.
    /// </summary>
    interface IMoveManager
    {
        bool IsMoveRightSide { get; }
        bool IsMoveLeftSide { get; }

        bool AnyMove();

        TimelineItemControl[] GetMoving();
    }
}
