using System.Collections.Generic;
using System.Threading.Tasks;

namespace Welvinex.DAL
{
    /// <summary>
    /// Gives access to the entities of type <typeparamref name="TEntity"/> a part holds.
    /// </summary>
    public interface IEntityLocator<TEntity>
    {
        /// <summary>
        /// Gets all entities.
        /// </summary>
        Task<IEnumerable<TEntity>> GetAsync();

        /// <summary>
        /// Gets the entity with the id.
        /// </summary>
        Task<TEntity> GetAsync(int entityId);

        /// <summary>
        /// Gets the entity with the id, or null when there is none.
        /// </summary>
        Task<TEntity> TryGetAsync(int entityId);
    }
}
