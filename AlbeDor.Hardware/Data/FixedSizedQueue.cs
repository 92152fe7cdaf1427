using System.Collections.Concurrent;

namespace AlbeDor.Hardware.Data
{
    /// <summary>
    /// A thread-safe queue of at most size items: an Enqueue past the size drops the oldest.
    /// </summary>
    public class FixedSizedQueue<T>
    {
        private readonly ConcurrentQueue<T> _queue = new();
        private readonly object _lock = new();
        private readonly int _size;

        public FixedSizedQueue(int size)
        {
            _size = size;
        }

        public void Enqueue(T item)
        {
            lock (_lock)
            {
                _queue.Enqueue(item);
                while (_queue.Count > _size && _queue.TryDequeue(out _))
                {
                }
            }
        }

        public bool TryDequeue(out T result) => _queue.TryDequeue(out result!);

        public void Clear() => _queue.Clear();
    }
}
