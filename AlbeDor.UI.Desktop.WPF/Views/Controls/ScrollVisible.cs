namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// When a scroll bar of CustomScroll is shown.
    /// </summary>
    public enum ScrollVisible
    {
        VisibleAsNeded,
        VisibleAlways,
        CollapsedAlways
    }
}
