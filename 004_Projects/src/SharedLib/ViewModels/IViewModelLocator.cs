using System.Collections.Generic;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Locates view models of <typeparamref name="T"/> by identifier.
    /// </summary>
    public interface IViewModelLocator<T>
    {
        /// <summary>
        /// Gets the view models.
        /// </summary>
        IEnumerable<T> EnumerableSource { get; }

        /// <summary>
        /// Gets the view models.
        /// </summary>
        IEnumerable<T> Get();

        /// <summary>
        /// Gets the view model of the item, null when there is none.
        /// </summary>
        T TryGetViewModel(int itemId);
    }
}
