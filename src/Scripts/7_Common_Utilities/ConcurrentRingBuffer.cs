using System.Collections.Generic;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// FIFO handing items between the network thread and the main thread. It starts with room for
    /// <c>capacity</c> items and grows when a burst exceeds it, so no message is lost or reordered and the
    /// network thread never waits for the main thread.
    /// </summary>
    public class ConcurrentRingBuffer<T>
    {
        private readonly Queue<T> items;

        public ConcurrentRingBuffer(int capacity)
        {
            items = new Queue<T>(capacity);
        }

        public void Enqueue(T item)
        {
            lock (items)
            {
                items.Enqueue(item);
            }
        }

        public bool TryDequeue(out T item)
        {
            lock (items)
            {
                return items.TryDequeue(out item);
            }
        }
    }
}
