/*
 * Merges the claim type lists from every IClaimTypeInfoDiscoveryProvider that MEF imports into one
 * sequence. The sequence is evaluated lazily on each enumeration.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using IntegrationLib;
using ServerService;
using CoreLib;

namespace Manager.Services
{
    [Export(typeof(IClaimTypeInfoProvider))]
    [Export]
    public class ManagerClaimTypeInfoProvider : IClaimTypeInfoProvider
    {
        [ImportMany(typeof(IClaimTypeInfoDiscoveryProvider))]
        public IEnumerable<IClaimTypeInfoDiscoveryProvider> Providers { get; protected set; }

        public IEnumerable<IClaimTypeInfo> Get()
        {
            return Providers.SelectMany(x => x.Get());
        }
    }
}
