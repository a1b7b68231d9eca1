/*
 * Holds a bindable copy of a user group record, raising change notifications through SetProperty
 * when a value changes. It is filled once in the constructor by FromSource and can be refilled
 * later from another source. Conversion back to the record is not supported, so data flows only
 * from the source into the view model.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Manager.ViewModels
{
    public class UserGroupViewModel : PropertyChangedBase, ISourceConverter<UserGroup>
    {
        private int id;
        private string name;
        private bool isDefault;
        private bool isNegativeBalanceAllowed;
        private UserGroupOptionType options;
        private CreditLimitOptionType creditLimitOptions;
        private BillingOption billingOptions;
        private HashSet<int> disallowedHostGroups;

        public UserGroupViewModel(UserGroup source)
        {
            // Delegates all field setup to FromSource, so a null source throws
            // ArgumentNullException here too.
            FromSource(source);
        }

        public int Id
        {
            get => id;
            internal set => SetProperty(ref id, value);
        }

        public string Name
        {
            get => name;
            internal set => SetProperty(ref name, value);
        }

        public bool IsDefault
        {
            get => isDefault;
            internal set => SetProperty(ref isDefault, value);
        }

        public UserGroupOptionType Options 
        { 
            get => options; 
            set => SetProperty(ref options, value); 
        }
        public bool IsNegativeBalanceAllowed { get => isNegativeBalanceAllowed; set => SetProperty(ref isNegativeBalanceAllowed, value); }
        public CreditLimitOptionType CreditLimitOptions { get => creditLimitOptions; set => SetProperty(ref creditLimitOptions, value); }
        /// <summary>
        /// Unlike the other properties, this auto-property raises no change notification.
        /// </summary>
        public int? BillProfileId { get; set; }
        public BillingOption BillingOptions { get => billingOptions; set => SetProperty(ref billingOptions, value); }
        public HashSet<int> DisallowedHostGroups
        {
            get
            {
                // Lazy creation means the getter never returns null, even after the property is
                // set to null.
                if (disallowedHostGroups == null)
                    disallowedHostGroups = new HashSet<int>();

                return disallowedHostGroups;
            }
            set => SetProperty(ref disallowedHostGroups, value);
        }

        public UserGroup ToSource()
        {
            // Always throws, keeping the conversion one-way.
            throw new NotSupportedException();
        }

        public void FromSource(UserGroup source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            IsNegativeBalanceAllowed = source.IsNegativeBalanceAllowed;
            CreditLimitOptions = source.CreditLimitOptions;
            Options = source.Options;
            Name = source.Name;
            Id = source.Id;
            IsDefault = source.IsDefault;
            BillProfileId = source.BillProfileId;
            BillingOptions = source.BillingOptions;
            // Only entries flagged IsDisallowed contribute their ids. For example, entries (3,
            // true), (3, true) and (5, false) yield the set {3}. A new set replaces the old one
            // each time, so the change is raised.
            DisallowedHostGroups = new HashSet<int>(
                source.DissalowedHostGroups.Where(a => a.IsDisallowed).Select(hg => hg.HostGroupId).Distinct()
              );
        }
    }
}
