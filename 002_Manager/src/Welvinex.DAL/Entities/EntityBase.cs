using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// Base of the entities the server stores; each has an integer id.
    /// </summary>
    [Serializable]
    public abstract class EntityBase
    {
        #region Properties

        public int Id { get; set; }

        #endregion

        #region Functions

        /// <summary>
        /// Copies the named properties of this entity onto <paramref name="entity"/>.
        /// Used to bring the values the server assigned (ids, times) back to the entity the caller holds;
        /// every other property of <paramref name="entity"/> stays as it is.
        /// </summary>
        /// <param name="entity">Entity to update.</param>
        /// <param name="propertiesSet">Names of the properties to copy; names the entity lacks are skipped.</param>
        public void SyncEntity(EntityBase entity, IEnumerable<string> propertiesSet)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));
            if (propertiesSet == null)
                throw new ArgumentNullException(nameof(propertiesSet));

            foreach (var name in propertiesSet)
            {
                var source = GetType().GetProperty(name);
                var target = entity.GetType().GetProperty(name);
                if (source == null || target == null || !source.CanRead || !target.CanWrite)
                    continue;
                if (!target.PropertyType.IsAssignableFrom(source.PropertyType))
                    continue;

                target.SetValue(entity, source.GetValue(this));
            }
        }

        #endregion
    }
}
