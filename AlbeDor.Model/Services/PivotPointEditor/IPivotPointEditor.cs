/*
 * Holds the global pivot points, lets callers add or remove them, and starts interactive editing
 * of a pivot point.
 */
using AlbeDor.Model.Base;

namespace AlbeDor.Model.Services.PivotPointEditor;

public interface IPivotPointEditor
{
    IEnumerable<Pivot> GlobalPivotPoints { get; }

    void AddGlobalPivotPoint(Pivot newGlobalPivot);

    /// <summary>
    /// Удаляет опорную точку
    /// </summary>
    /// <param name="newGlobalPivot"></param>
    void RemoveGlobalPivotPoint(Pivot newGlobalPivot);

    void StartEditPivotPoint();
}
