using System.Collections.Generic;

namespace IntegrationLib
{
    /// <summary>
    /// Provides every claim that can be granted.
    /// </summary>
    public interface IClaimTypeInfoProvider
    {
        /// <summary>
        /// Gets the claims.
        /// </summary>
        IEnumerable<IClaimTypeInfo> Get();
    }
}
