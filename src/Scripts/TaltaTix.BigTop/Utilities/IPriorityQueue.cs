using System;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Queue of items ordered by priority, base of <see cref="IFixedSizePriorityQueue{TItem, TPriority}"/>.
    /// </summary>
    internal interface IPriorityQueue<TItem, in TPriority> where TPriority : IComparable<TPriority>
    {
    }
}
