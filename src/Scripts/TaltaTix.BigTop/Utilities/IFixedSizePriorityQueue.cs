/*
 * Extends the priority queue contract with a maximum size that Resize can change; priorities must
 * implement IComparable of their own type.
 */
using System;

namespace TaltaTix.Utilities
{
    internal interface IFixedSizePriorityQueue<TItem, in TPriority> : IPriorityQueue<TItem, TPriority> where TPriority : IComparable<TPriority>
    {
        void Resize(int maxNodes);
        int MaxSize { get; }
    }
}
