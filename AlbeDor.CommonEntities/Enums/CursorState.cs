/*
 * Byte-backed cursor states; None is 0 and the default, and Hide is 6.
 */
namespace AlbeDor.CommonEntities.Enums
{
    public enum CursorState : byte
    {
        None,
        Idle,
        Pick,
        GameMode,
        OverVcl,
        CapturedVcl,
        Hide
    }
}
