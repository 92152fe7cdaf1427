/*
 * Pivot actions: reset it, or move it to the centre of a group.
 */
namespace AlbeDor.ViewModel.Utils;

public enum PivotActions
{
    Reset,
    ToCenterGroup
}
