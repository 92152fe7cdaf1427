using AlbeDor.Model.Enums;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.Model.Utils;

/// <summary>
/// A true result from BreakManipulationType means that combination is blocked.
/// </summary>
public interface IModeAnalyzer
{
    /// <summary>
    /// The delegate type is declared on ModeAnalyzer, not on this interface.
    /// </summary>
    event ModeAnalyzer.ModeAnalyzeHandler Changed;

    /// <summary>
    /// Определяет, есть ли блокировки на данное сочетание типа выделения и типа трансформации.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="clusterType"></param>
    /// <param name="isPivotSelected"></param>
    /// <returns></returns>
    bool BreakManipulationType(SelectionType type, ClusterTypes clusterType, bool isPivotSelected);

    /// <summary>
    /// Определяет, какой сценарий является рабочим ManipulationType.
    /// При активации Update вызываются события Changed.
    /// </summary>
    void Update(ManipulationTypes type, bool isPivotSelected);
}
