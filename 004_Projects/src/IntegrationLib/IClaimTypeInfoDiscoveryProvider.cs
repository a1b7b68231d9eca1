using System.Collections.Generic;

namespace IntegrationLib
{
    /// <summary>
    /// Discovers claims of one source.
    /// </summary>
    public interface IClaimTypeInfoDiscoveryProvider
    {
        /// <summary>
        /// Gets the discovered claims.
        /// </summary>
        IEnumerable<IClaimTypeInfo> Get();
    }
}
