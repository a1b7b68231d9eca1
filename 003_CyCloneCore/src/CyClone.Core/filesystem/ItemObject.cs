using System;

namespace CyClone.Core
{
    /// <summary>
    /// Serializable base of the entries of a structure.
    /// </summary>
    [Serializable]
    public abstract class ItemObject
    {
        /// <summary>
        /// Gets or sets the id of the entry inside its structure.
        /// </summary>
        public int Id { get; set; }
    }
}
