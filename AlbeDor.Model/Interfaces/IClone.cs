using AlbeDor.Model.LT;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Interfaces;

/// <summary>
/// Takes the target manager and parent explicitly, so a copy can be placed in another tree.
/// </summary>
public interface IClone
{
    /// <summary>
    /// Должна поддерживаться трансляция параметров трансформации к потомкам.
    /// </summary>
    LCObject Clone(BaseLCObjectsManager lcObjectsManager, LCObject parent);
}
