namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// Content that CustomScroll scrolls: its full extent, the size of one scroll step and the
    /// offsets the scroll bars set.
    /// </summary>
    public interface IScrollContent
    {
        double FullHeight { get; }
        double FullWidth { get; }

        double OneItemHeight { get; }
        double OneItemWidth { get; }

        double VerticalPosition { get; set; }
        double HorizontalPosition { get; set; }
    }
}
