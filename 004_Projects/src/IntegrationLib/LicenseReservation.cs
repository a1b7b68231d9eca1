using System;
using System.Collections.Generic;

namespace IntegrationLib
{
    /// <summary>
    /// License keys reserved for an application running on a host, as the server sends them.
    /// </summary>
    [Serializable]
    public class LicenseReservation : ILicenseReservation
    {
        public int Id { get; set; }

        public int HostId { get; set; }

        public string Application { get; set; }

        public string Executable { get; set; }

        public IDictionary<int, ILicenseKey> Licenses { get; set; } = new Dictionary<int, ILicenseKey>();
    }

    /// <summary>
    /// A reserved key of a license, as the server sends it.
    /// </summary>
    [Serializable]
    public class LicenseReservationKey : ILicenseKey
    {
        public int ID { get; set; }

        public IApplicationLicenseKey Key { get; set; }

        public string LicenseProfileName { get; set; }
    }
}
