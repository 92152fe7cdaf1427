namespace AlbeDor.Engine3D.CameraManagement;

/// <summary>
/// List whose every operation holds one lock, so a timer thread and the UI thread can share it.
/// ForEach runs the action under the lock.
/// </summary>
public class ThreadSafeList<T> where T : class
{
    private readonly List<T> _items = new();
    private readonly object _lock = new();

    public void Add(T item)
    {
        lock (_lock) _items.Add(item);
    }

    public void Clear()
    {
        lock (_lock) _items.Clear();
    }

    /// <summary>
    /// The first item that matches, or null.
    /// </summary>
    public T Get(Func<T, bool> predicate)
    {
        lock (_lock) return _items.FirstOrDefault(predicate);
    }

    /// <summary>
    /// Removes every item that matches.
    /// </summary>
    public void Remove(Predicate<T> predicate)
    {
        lock (_lock) _items.RemoveAll(predicate);
    }

    public void ForEach(Action<T> action)
    {
        lock (_lock) _items.ForEach(action);
    }
}
