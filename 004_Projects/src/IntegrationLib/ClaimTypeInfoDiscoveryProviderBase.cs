using System.Collections.Generic;

namespace IntegrationLib
{
    /// <summary>
    /// Base of claim discovery providers.
    /// </summary>
    public abstract class ClaimTypeInfoDiscoveryProviderBase : IClaimTypeInfoDiscoveryProvider
    {
        /// <inheritdoc />
        public abstract IEnumerable<IClaimTypeInfo> Get();
    }
}
