/*
 * Builds the list of assignable claim types by scanning every value of the WelvinexClaimTypes
 * enum. It keeps the values whose ClaimDescriptionAttribute has IsAssignable set, and turns each
 * one into a ClaimTypeInfoBase whose group, name and description are localized through the
 * imported LocalizationService.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using IntegrationLib;
using ServerService;
using Welvinex.DAL.Entities;
using CoreLib;
using System.ComponentModel;

namespace Manager.Services
{
    [Export(typeof(IClaimTypeInfoDiscoveryProvider))]
    public class BasicClaimsInfoProvider : ClaimTypeInfoDiscoveryProviderBase
    {
        [Import]
        private LocalizationService LocalizationService { get; set; }

        public override IEnumerable<IClaimTypeInfo> Get()
        {
            var types = Enum.GetValues(typeof(WelvinexClaimTypes));
            // The query is deferred, so it is evaluated again on each enumeration. Values with no
            // attribute are dropped because the null-conditional yields null, which is not equal
            // to true.
            return from WelvinexClaimTypes x in types
                where x.GetAttributeOfType<ClaimDescriptionAttribute>()?.IsAssignable == true
                let attr = x.GetAttributeOfType<ClaimDescriptionAttribute>()
                select new ClaimTypeInfoBase(attr.Resource, attr.Operation)
                {
                    Group = LocalizationService.Loc(attr.GroupKey),
                    Name = LocalizationService.Loc(attr.NameKey),
                    Description = LocalizationService.Loc(attr.DescriptionKey),
                    Type = x,
                    DependsOn = attr.DependsOn?.Cast<Enum>().ToArray()
                };
        }
    }
}
