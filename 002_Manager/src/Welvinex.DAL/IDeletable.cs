namespace Welvinex.DAL
{
    /// <summary>
    /// An entity that is marked deleted rather than removed.
    /// </summary>
    public interface IDeletable
    {
        /// <summary>
        /// Gets or sets whether the entity is marked deleted.
        /// </summary>
        bool IsDeleted { get; set; }
    }
}
