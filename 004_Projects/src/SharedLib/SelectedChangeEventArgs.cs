using System;

namespace SharedLib
{
    /// <summary>
    /// Event arguments of a selection change.
    /// </summary>
    public class SelectedChangeEventArgs<T> : EventArgs
    {
        public SelectedChangeEventArgs(T current, T previous)
        {
            Current = current;
            Previous = previous;
        }

        /// <summary>
        /// Gets the newly selected item.
        /// </summary>
        public T Current { get; }

        /// <summary>
        /// Gets the previously selected item.
        /// </summary>
        public T Previous { get; }
    }
}
