using AlbeDor.Mathematics;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.Engine3D.Model.Interfaces;

/// <summary>
/// Общий интерфейс для предметного (SpatialIndex) и пространственного (пиксельный) способов выбора объекта
/// </summary>
public interface ISpatialIndex
{
    /// <summary>
    /// Проверка наличия объекта в указанном месте - клик мыши или рамка.  Если объект пустой, то Id=0. 
    /// </summary>
    int IsObjectPicked(Vector2 p);

    /// <summary>
    /// Получить позицию и нормаль в месте клика мышью. Для 3D режима возможен пикинг на любой поверхности.
    /// </summary>
    bool GetPickPositionAndNormal(Vector2 p, List<int> blacklist, out Vector3 hitPosition, out Vector3 hitNormal);

    /// <summary>
    /// Получить множество выбранных объектов для рамки. Для 3D - выбрать объекты, видимые на экране.
    /// </summary>
    IEnumerable<int> SelectedByFrameObjects(Vector2 topLeftPoint, Vector2 bottomRight, bool isCornerCapture);

    /// <summary>
    /// Takes a Ray with an explicit length; stepDegrees defaults to 1 degree.
    /// </summary>
    IEnumerable<int> GetSceneObjectsUnderRay(Ray ray, float rayLength, float stepDegrees = 1f);
}
