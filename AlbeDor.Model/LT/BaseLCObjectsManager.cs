using AlbeDor.Model.Entities.Base;
using System.Diagnostics.CodeAnalysis;

namespace AlbeDor.Model.LT;

/// <summary>
/// Registry of the LCObjects of one tree (scene, scenarios, documentation...). It hands out ids from
/// its own counter, builds names unique among siblings, and answers queries by type and id.
/// Derived managers decide what adding and removing means for them and call the protected list
/// methods to change the registry.
/// </summary>
public abstract class BaseLCObjectsManager
{
    #region Fields
    private readonly List<LCObject> _lcObjects = new();
    private readonly HashSet<LCObject> _registered = new();
    /// <summary>
    /// First registered object for each id.
    /// </summary>
    private readonly Dictionary<int, LCObject> _lcObjectsById = new();
    /// <summary>
    /// Last id handed out or seen on an added object; the next id is one above it.
    /// </summary>
    private int _currentId;
    private readonly object _lock = new();
    #endregion

    #region Abstract members
    public abstract void AddObjects(params LCObject[] objects);

    public abstract void RemoveObjects(params LCObject[] objects);

    public abstract void RemoveAllObjects();
    #endregion

    #region Public methods
    /// <summary>
    /// Ask with the same objects before passing them to RemoveObjects; the base manager refuses
    /// nothing.
    /// </summary>
    public virtual bool CanRemoveObjects(params LCObject[] objects)
    {
        return true;
    }

    /// <summary>
    /// A new id on every call, above every id handed out or registered so far.
    /// </summary>
    public int GetNewCurrentId()
    {
        lock (_lock)
        {
            return ++_currentId;
        }
    }

    /// <summary>
    /// A name not used by any registered object with the same parent nor in blackList: name
    /// followed by "_" and the lowest free number, e.g. "Camera_1", "Camera_2". With
    /// addNumberForFirstElement false a name still free is returned as it is.
    /// </summary>
    public string GetNewName(string name, int parentId = 0, IEnumerable<string> blackList = null, bool addNumberForFirstElement = true)
    {
        name ??= string.Empty;
        var usedNames = new HashSet<string>(GetPrimitives<LCObject>(x => x.ParentId == parentId)
            .Select(x => x.Name)
            .Where(x => x != null));
        if (blackList != null)
        {
            usedNames.UnionWith(blackList.Where(x => x != null));
        }

        if (!addNumberForFirstElement && !usedNames.Contains(name))
        {
            return name;
        }

        int number = 1;
        while (usedNames.Contains($"{name}_{number}"))
        {
            number++;
        }
        return $"{name}_{number}";
    }

    /// <summary>
    /// Null when no registered object has the id.
    /// </summary>
    public LCObject GetLCObjectById(int id)
    {
        lock (_lock)
        {
            return FindById(id);
        }
    }

    /// <summary>
    /// The registered objects with the given ids, in the order of ids; unknown ids are skipped.
    /// </summary>
    public List<LCObject> GetLcObjectsById(List<int> ids)
    {
        lock (_lock)
        {
            return ids.Select(FindById)
                      .Where(x => x != null)
                      .ToList();
        }
    }

    /// <summary>
    /// The registered objects of type T in registration order; a copy, so the registry may change
    /// while it is read.
    /// </summary>
    public IReadOnlyCollection<T> GetPrimitives<T>() where T : LCObject
    {
        lock (_lock)
        {
            return _lcObjects.OfType<T>().ToList();
        }
    }

    public IReadOnlyCollection<T> GetPrimitives<T>([NotNull] Predicate<T> predicate) where T : LCObject
    {
        lock (_lock)
        {
            return _lcObjects.OfType<T>().Where(x => predicate(x)).ToList();
        }
    }

    /// <summary>
    /// The registered objects of type T ordered by id, so objects created earlier (parents before
    /// their children) come first.
    /// </summary>
    public IReadOnlyCollection<T> GetOrderedPrimitives<T>() where T : LCObject
    {
        lock (_lock)
        {
            return _lcObjects.OfType<T>().OrderBy(x => x.Id).ToList();
        }
    }
    #endregion

    #region Protected methods
    /// <summary>
    /// Registers the objects that are not null and not registered yet, and moves the id counter
    /// past their ids. Returns the objects actually registered, in the given order.
    /// </summary>
    protected List<LCObject> AddRangeToLcObjectsList(params LCObject[] objects)
    {
        var added = new List<LCObject>();
        if (objects == null)
        {
            return added;
        }

        lock (_lock)
        {
            foreach (var obj in objects)
            {
                if (obj == null || !_registered.Add(obj))
                {
                    continue;
                }
                _lcObjects.Add(obj);
                _lcObjectsById.TryAdd(obj.Id, obj);
                _currentId = Math.Max(_currentId, obj.Id);
                added.Add(obj);
            }
        }
        return added;
    }

    /// <summary>
    /// Unregisters the given objects; returns those that were registered.
    /// </summary>
    protected List<LCObject> RemoveRangeFromLcObjectsList(params LCObject[] objects)
    {
        var removed = new List<LCObject>();
        if (objects == null)
        {
            return removed;
        }

        lock (_lock)
        {
            foreach (var obj in objects)
            {
                if (obj == null || !_registered.Remove(obj))
                {
                    continue;
                }
                // An object registered later with the same id is then found by FindById's scan.
                if (_lcObjectsById.TryGetValue(obj.Id, out var byId) && byId == obj)
                {
                    _lcObjectsById.Remove(obj.Id);
                }
                removed.Add(obj);
            }
            if (removed.Count > 0)
            {
                _lcObjects.RemoveAll(x => !_registered.Contains(x));
            }
        }
        return removed;
    }

    /// <summary>
    /// Unregisters every object. The id counter keeps its value, so ids stay unique for objects
    /// still held elsewhere (history, engine).
    /// </summary>
    protected void ClearLcObjectsList()
    {
        lock (_lock)
        {
            _lcObjects.Clear();
            _registered.Clear();
            _lcObjectsById.Clear();
        }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// The index is keyed by the id an object had when it was added; an object given a new id
    /// later, or an entry left by such an object, is settled by a scan.
    /// </summary>
    private LCObject FindById(int id)
    {
        if (_lcObjectsById.TryGetValue(id, out var obj) && obj.Id == id && _registered.Contains(obj))
        {
            return obj;
        }
        obj = _lcObjects.FirstOrDefault(x => x.Id == id);
        if (obj != null)
        {
            _lcObjectsById[id] = obj;
        }
        return obj;
    }
    #endregion
}
