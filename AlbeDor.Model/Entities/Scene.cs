/*
 * Keeps a scene's list of primitive objects and exposes it read-only. Code in the same assembly
 * adds and removes items, and Load refills the list from loaded objects.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Entities;

/// <summary>
/// 三维场景对象 拥有 LCLine - 线 LCMtext - 文本 等图元
/// </summary>
public class Scene : LCObject, ISaveLoad
{
    #region 构造
    public Scene()
    {
        _primitives = new List<LCObject>();
    }
    #endregion

    #region 属性
    private List<LCObject> _primitives;

    /// <summary>场景下图元的清单对象</summary>
    public IReadOnlyList<LCObject> Primitives => _primitives;

    public override List<T> GetAllChildren<T>()
    {
        return _primitives.OfType<T>().ToList();
    }
    #endregion

    #region 方法
    internal void AddRange(IEnumerable<LCObject> items)
    {
        // Union skips items already present and repeats within items, and builds a new list:
        // existing items first, then new ones in their order.
        _primitives = _primitives.Union(items).ToList();
    }

    internal void Remove(LCObject item)
    {
        // Removes only the first matching occurrence; an absent item changes nothing.
        _primitives.Remove(item);
    }

    internal void RemoveRange(IEnumerable<LCObject> items)
    {
        // Except yields distinct elements, so duplicates among the remaining items are also
        // dropped.
        _primitives = _primitives.Except(items).ToList();
    }

    internal void RemoveAll()
    {
        _primitives.Clear();
    }

    #endregion

    #region ISaveLoad
    public void Save(string projectFolderPath)
    {
    }

    public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
    {
        // Replaces the list with every loaded LCObject that is neither a Project nor a Scene;
        // indexInPrimitives is not used.
        _primitives = primitives.Where(h => h is not Project && h is not Scene).OfType<LCObject>().ToList();
    }
    #endregion
}
