using System.Collections.Generic;
using Manager.ViewModels;

namespace Manager.Modules
{
    /// <summary>
    /// Module that holds a view model for each host.
    /// </summary>
    public interface IHostViewModelExposer
    {
        /// <summary>
        /// Gets the host view models.
        /// </summary>
        IEnumerable<IHostViewModel> Get();

        /// <summary>
        /// Gets the view model of the host, null when there is none.
        /// </summary>
        IHostViewModel TryGetViewModel(int itemId);
    }
}
