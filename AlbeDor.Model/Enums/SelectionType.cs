namespace AlbeDor.Model.Enums
{
    /// <summary>
    /// Kind of the current selection. None is 0, so a default value means nothing is selected.
    /// Operation ties Translate, Rotate and Scale to Raster and StandaloneSceneObject.
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// Значит, что ничего не выделено
        /// </summary>
        None,

        /// <summary>
        /// Группа сцен объектов или ОИ
        /// </summary>
        Cluster,

        /// <summary>
        /// Автономные объекты сцены, например математическая кривая.
        /// Гомогенность не определяем.
        /// </summary>
        StandaloneSceneObject,

        /// <summary>
        /// Один экземпляр ОИ
        /// </summary>
        SingleInstance,

        /// <summary>
        /// Выделено несколько экземпляров ОИ одного типа
        /// </summary>
        Homogeneous,

        /// <summary>
        /// Выбраны ОИ разных типов, либо выбрана развертка одного ОИ.
        /// </summary>
        Heterogeneous,

        /// <summary>
        /// Выбрана развертка одного ОИ
        /// </summary>
        Raster
    }
}
