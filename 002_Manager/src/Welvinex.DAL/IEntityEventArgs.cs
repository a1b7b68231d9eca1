using System;
using System.Collections;

namespace Welvinex.DAL
{
    /// <summary>
    /// Arguments of an event raised when entities of one type change.
    /// </summary>
    public interface IEntityEventArgs
    {
        /// <summary>
        /// Gets the kind of change.
        /// </summary>
        EntityEventType Type { get; }

        /// <summary>
        /// Gets the type of the changed entities.
        /// </summary>
        Type EntityType { get; }

        /// <summary>
        /// Gets the entities added or updated.
        /// </summary>
        IEnumerable AddedItems { get; }

        /// <summary>
        /// Gets the entities removed or replaced.
        /// </summary>
        IEnumerable RemovedItems { get; }
    }
}
