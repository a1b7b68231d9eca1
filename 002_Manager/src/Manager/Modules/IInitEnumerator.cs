using System.Threading.Tasks;

namespace Manager.Modules
{
    /// <summary>
    /// Part that loads its data from the server after log in and drops it on disconnect.
    /// </summary>
    public interface IInitEnumerator
    {
        /// <summary>
        /// Loads the data.
        /// </summary>
        Task EnumerateAsync();

        /// <summary>
        /// Drops the loaded data.
        /// </summary>
        Task ClearAsync();
    }
}
