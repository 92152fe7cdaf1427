/*
 * Cursor shapes for the view, including small variants and a hidden cursor.
 */
namespace AlbeDor.ViewModel.Enums;
public enum CursorTypes
{
    Arrow,
    Move,
    MoveSmall,
    Pick,
    Rotate,
    RotateSmall,
    Scale,
    ScaleSmall,
    Game,
    Hide
}
