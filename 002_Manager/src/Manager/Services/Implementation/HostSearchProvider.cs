using System;
using System.Collections;
using System.ComponentModel.Composition;
using System.Linq;
using Manager.ViewModels;
using SharedLib.ViewModels;

namespace Manager.Services
{
    /// <summary>
    /// Suggests the hosts whose name starts with, or whose number is, the filter.
    /// </summary>
    [Export]
    public class HostSearchProvider : Controls.ISuggestionProvider
    {
        [Import]
        protected IViewModelLocatorList<IManagerHostViewModel> HostLocator { get; set; }

        public IEnumerable GetSuggestions(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
            {
                return null;
            }

            return HostLocator.EnumerableSource
                .Where(host => !host.IsDeleted)
                .Where(host => host.Name?.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase) == true || host.Number.ToString() == filter.Trim())
                .OrderBy(host => host.Number)
                .ToList();
        }
    }
}
