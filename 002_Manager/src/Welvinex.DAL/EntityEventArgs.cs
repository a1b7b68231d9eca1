using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welvinex.DAL
{
    /// <summary>
    /// Arguments of an event raised when entities of type <typeparamref name="TEntity"/> change.
    /// </summary>
    [Serializable]
    public class EntityEventArgs<TEntity> : EventArgs, IEntityEventArgs
    {
        #region Constructor

        public EntityEventArgs(EntityEventType type, IEnumerable<TEntity> addedItems, IEnumerable<TEntity> removedItems)
        {
            Type = type;
            AddedItems = addedItems?.ToList() ?? new List<TEntity>();
            RemovedItems = removedItems?.ToList() ?? new List<TEntity>();
        }

        #endregion

        #region Properties

        public EntityEventType Type { get; }

        public Type EntityType => typeof(TEntity);

        public IEnumerable<TEntity> AddedItems { get; }

        public IEnumerable<TEntity> RemovedItems { get; }

        IEnumerable IEntityEventArgs.AddedItems => AddedItems;

        IEnumerable IEntityEventArgs.RemovedItems => RemovedItems;

        #endregion
    }
}
