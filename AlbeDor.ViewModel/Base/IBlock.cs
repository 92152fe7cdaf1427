using AlbeDor.Global.Enums;

namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// A view shown as a dockable block of the main window.
    /// </summary>
    public interface IBlock
    {
        BlocksEnum BlockName { get; }

        bool ShowCloseButton { get; }

        bool ShowPinButton { get; }

        bool AllowDrag { get; }

        void SetDataContext(object dataContext, IBlock owner = null);
    }
}
