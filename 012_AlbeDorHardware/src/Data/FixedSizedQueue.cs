using System.Collections.Concurrent;

namespace AlbeDor.Hardware.Data
{
    /// <summary>
    /// A thread-safe queue of at most Size items: an Enqueue past the size drops the oldest.
    /// </summary>
    public class FixedSizedQueue<T>
    {
        private readonly ConcurrentQueue<T> _queue = new();
        private readonly object _lock = new();

        public FixedSizedQueue(int size)
        {
            Size = size;
        }

        public int Size { get; }

        public void Enqueue(T item)
        {
            lock (_lock)
            {
                _queue.Enqueue(item);
                while (_queue.Count > Size && _queue.TryDequeue(out _))
                {
                }
            }
        }

        public bool TryDequeue(out T result) => _queue.TryDequeue(out result!);

        public void Clear() => _queue.Clear();
    }
}
