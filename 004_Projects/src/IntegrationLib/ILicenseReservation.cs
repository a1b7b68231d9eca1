using System.Collections.Generic;

namespace IntegrationLib
{
    /// <summary>
    /// License keys reserved for an application running on a host.
    /// </summary>
    public interface ILicenseReservation
    {
        /// <summary>
        /// Gets the reservation identifier.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the host identifier.
        /// </summary>
        int HostId { get; }

        /// <summary>
        /// Gets the application name.
        /// </summary>
        string Application { get; }

        /// <summary>
        /// Gets the executable name.
        /// </summary>
        string Executable { get; }

        /// <summary>
        /// Gets the reserved keys by license profile identifier.
        /// </summary>
        IDictionary<int, ILicenseKey> Licenses { get; }
    }
}
