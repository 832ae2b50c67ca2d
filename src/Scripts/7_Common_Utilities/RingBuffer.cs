/*
 * Keeps a fixed-size array as a circle: start marks the oldest item and Count the filled slots, so
 * Add overwrites the oldest item once the buffer is full, and enumeration walks from start,
 * wrapping with modulo.
 */
using System.Collections;
using System.Collections.Generic;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Keeps the last <c>capacity</c> items added (oldest dropped first), e.g. a sliding window of samples.
    /// </summary>
    public class RingBuffer<T> : IEnumerable<T>
    {
        private readonly T[] items;
        private int start;

        public int Count { get; private set; }

        public RingBuffer(int capacity)
        {
            items = new T[capacity];
        }

        public void Add(T item)
        {
            if (Count < items.Length)
            {
                items[(start + Count) % items.Length] = item;
                Count++;
            }
            else
            {
                // When full, the new item takes the oldest slot and start moves on; e.g. capacity
                // 3 holding a,b,c, then Add(d) leaves d,b,c with start 1, enumerated as b,c,d.
                items[start] = item;
                start = (start + 1) % items.Length;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return items[(start + i) % items.Length];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
