using System;

namespace TaltaTix.UI
{
    /// <summary>
    /// The base class of loopable data entry.
    /// Must access <see cref="LoopEntryBase{T}.entryData"/> via type-cast to the inheritor type.
    /// </summary>
    /// <seealso cref="StringLoopEntry"/>
    /// <seealso cref="SpriteLoopEntry"/>
    /// <seealso cref="TextLoopButton"/>
    public abstract class LoopEntryBase
    {
        /// <summary>
        /// Called when you enter this data.
        /// </summary>
        public Action entryCallback;
    }

    /// <summary>
    /// The base class of loopable data entry.
    /// </summary>
    public abstract class LoopEntryBase<T> : LoopEntryBase
    {
        /// <summary>
        /// The entry data.
        /// </summary>
        public T entryData;
    }
}
