using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.CommonEntities;

/// <summary>
/// Raised by the engine when the cursor it wants shown changes.
/// </summary>
public class CursorChangeEventArgs : EventArgs
{
    public CursorChangeEventArgs(CursorState cursorState)
    {
        CursorState = cursorState;
    }

    public CursorState CursorState { get; }
}
