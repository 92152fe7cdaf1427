namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// A dock panel of the main window with the block it shows; the main window keeps one active.
    /// </summary>
    public interface IBlockLayoutViewModel
    {
        IBlock Content { get; }

        bool IsActive { get; set; }
    }
}
