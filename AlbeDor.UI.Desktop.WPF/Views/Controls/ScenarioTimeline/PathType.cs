namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline
{
    /// <summary>
    /// How a timeline block is drawn: as itself, or as the ghost that follows a drag or move.
    /// </summary>
    public enum PathType
    {
        Origin,
        GhostSelection
    }
}
