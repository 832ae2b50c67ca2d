/*
 * A button that cycles through a list of entries, advancing one per click and wrapping from last
 * to first, while subclasses display the chosen entry in OnIndexChanged. The first entries added
 * select index 0 without running its callback, and every later move runs the entry's callback
 * after the display update.
 */
using System;
using System.Collections.Generic;

namespace TaltaTix.UI
{
    public abstract class LoopButtonBase<TLoopEntry> : TAButton where TLoopEntry : LoopEntryBase
    {
        /// <summary>
        /// Gets the <see cref="LoopEntryBase"/> that currently being shown.
        /// <c>null</c> if button has not been called <see cref="Add(TLoopEntry)"/> even once.
        /// </summary>
        public TLoopEntry CurrentEntry => entries.Count > 0 ? entries[index] : null;

        private List<TLoopEntry> entries = new List<TLoopEntry>();
        private int index;
        /// <summary>
        /// Set once the first entry is selected, so later Add calls leave the current index alone.
        /// </summary>
        private bool isEntryAdded;

        public void Add(TLoopEntry entry)
        {
            entries.Add(entry);
            AutoSelectDefaultEntry();
        }

        /// <summary>
        /// Adds the given entries to <c>this</c>.
        /// </summary>
        /// <param name="entries">The entries to add.</param>
        public void Add(IEnumerable<TLoopEntry> entries)
        {
            this.entries.AddRange(entries);
            AutoSelectDefaultEntry();
        }
        
        protected override void OnClicked()
        {
            MoveNext();
        }

        protected void MoveNext()
        {
            // Wraps around: with 3 entries, index 2 moves to (2+1)%3 = 0. With no entries the
            // modulo by zero throws DivideByZeroException.
            MoveTo((index + 1) % entries.Count);
        }

        protected void MoveTo(int index, bool isExecuteCallback = true)
        {
            if (index < 0 || index >= entries.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), index, "MoveTo index must not exceed entries count");
            }

            this.index = index;
            OnIndexChanged(entries[index]);
            // The display updates before the callback runs, so the callback sees the new entry
            // already shown.
            if (isExecuteCallback && entries[index].entryCallback != null)
            {
                entries[index].entryCallback();
            }
        }

        private void AutoSelectDefaultEntry()
        {
            if (!isEntryAdded && entries.Count > 0)
            {
                isEntryAdded = true;
                MoveTo(0, false);
            }
        }

        protected abstract void OnIndexChanged(TLoopEntry entry);
    }
}
