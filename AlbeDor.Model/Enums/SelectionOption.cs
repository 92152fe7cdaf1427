/*
 * Whether a selection replaces the current one, adds to it or removes from it.
 */
namespace AlbeDor.Model.Enums
{
    public enum SelectionOption
    {
        New,
        Append,
        Remove
    }
}
