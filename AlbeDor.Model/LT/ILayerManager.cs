using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.LT;

/// <summary>
/// Objects are assigned to layers per scene object; GetLayerObjectsMap groups any given set by
/// layer.
/// </summary>
public interface ILayerManager
{
    event EventHandler LayersAdded;

    event EventHandler LayersRemoved;

    event EventHandler IsActiveChange;

    /// <summary>
    /// Layers is a mutable List; the add and remove methods below raise LayersAdded and
    /// LayersRemoved.
    /// </summary>
    List<Layer> Layers { get; }

    /// <summary>
    /// Settable directly; IsActiveChange is the matching notification.
    /// </summary>
    Layer ActiveLayer { get; set; }

    /// <summary>
    /// Очищает ссылки объекта layerManager и его слоев на внешние объекты
    /// </summary>
    void Reset();

    /// <summary>
    /// Добавляет новый слой к сцене
    /// </summary>
    /// <param name="layersToAdd">Слои</param>
    void AddNewLayers(params Layer[] layersToAdd);

    /// <summary>
    /// Добавляет объекты сцены к слою
    /// </summary>
    /// <param name="layer">Слой</param>
    /// <param name="transformationObjects">Объекты сцены</param>
    void AddSceneObjectsToLayer(Layer layer, IEnumerable<LCSceneObject> transformationObjects);

    /// <summary>
    /// Возвращает словарь состоящий из объектов сцены сгруппированных по слоям
    /// </summary>
    /// <param name="objects">Объекты</param>
    Dictionary<Layer, LCSceneObject[]>  GetLayerObjectsMap(IEnumerable<LCSceneObject> objects);

    /// <summary>
    /// Удаляет объекты сцены из их слоев
    /// </summary>
    /// <param name="transformationObjects">Объекты сцены</param>
    /// <param name="isTransformationObjectRemoved">Удален ли объект вместе с родительским контейнером</param>
    void RemoveSceneObjectsFromLayer(IEnumerable<LCSceneObject> transformationObjects, bool isTransformationObjectRemoved = true);

    /// <summary>
    /// Takes the same scene tree type as CreateDefaultLayer, which gives scene objects without a
    /// layer the default layer.
    /// </summary>
    void Restore(SceneManager logicalTree);

    /// <summary>
    /// Удаляет слои
    /// </summary>
    /// <param name="layersToDelete">Слои</param>
    void RemoveLayers(params Layer[] layersToDelete);

    /// <summary>
    /// Возвращает слой по умолчанию
    /// </summary>
    
    Layer GetDefaultLayer();

    /// <summary>
    /// Возвращает слой объект сцены
    /// </summary>
    Layer GetObjectLayer(LCSceneObject transformationObject);

    /// <summary>
    /// Создает слой по умолчанию для объектов сцены без слоя
    /// </summary>
    /// <param name="logicalTree"></param>
    void CreateDefaultLayer(SceneManager logicalTree);
}
