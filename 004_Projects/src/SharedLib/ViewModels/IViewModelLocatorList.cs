using System.Collections.Generic;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Locates view models of <typeparamref name="T"/> held in a list.
    /// </summary>
    public interface IViewModelLocatorList<T> : IViewModelLocator<T>
    {
        /// <summary>
        /// Gets the list of view models.
        /// </summary>
        IList<T> ListSource { get; }
    }
}
