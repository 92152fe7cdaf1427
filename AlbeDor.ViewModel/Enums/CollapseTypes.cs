namespace AlbeDor.ViewModel.Enums;

public enum CollapseTypes
{
    /// <summary>
    /// Leave the tree as it is.
    /// </summary>
    None,
    /// <summary>
    /// Свернуть только последний узел, если у него есть хотябы один ребёнок
    /// </summary>
    ToParent,
    /// <summary>
    /// Свернуть только дочерние узлы(все)
    /// </summary>
    Children,
    /// <summary>
    /// Свернуть всё поддерево(только родительский узел - свернётся)
    /// </summary>
    All,
    /// <summary>
    /// Развернуть всё поддерево
    /// </summary>
    ExpandAll,
    /// <summary>
    /// Развернуть всё поддерево выбранных
    /// </summary>
    ExpandSelected,
    /// <summary>
    /// Meaning set by the code that handles this value.
    /// </summary>
    TwoWay,
}
