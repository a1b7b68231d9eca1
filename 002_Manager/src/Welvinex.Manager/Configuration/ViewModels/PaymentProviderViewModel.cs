/*
 * One payment provider: its metadata model plus the list of its option editors. The metadata is
 * not part of modification tracking. HasModifications and resetting also cover each option.
 * ToSource turns the options into a Key to Value dictionary.
 */
using Welvinex.Web.Api.Models;
using SharedLib;
using SharedLib.ViewModels;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentProviderViewModel : ItemsListViewModelBase<PaymentProviderOptionViewModel, NullView>
    {
        private PaymentProviderMetadataModel paymentProvider;

        /// <summary>
        /// Supplies the Guid that the payment method list assigns when adding a provider-backed
        /// method.
        /// </summary>
        [IgnorePropertyModification]
        public PaymentProviderMetadataModel PaymentProvider
        {
            get
            {
                return this.paymentProvider;
            }
            set
            {
                this.SetProperty(ref this.paymentProvider, value);
            }
        }

        [IgnorePropertyModification]
        public override bool HasModifications
        {
            get
            {
                // The provider counts as modified if the list or any single option has changed.
                if (!base.HasModifications)
                    return this.Items.Any(a => a.HasModifications);
                return true;
            }
        }

        protected override void OnResetModifications()
        {
            base.OnResetModifications();
            this.Items.ToList().ForEach(a => a.ResetModifications());
        }

        public Dictionary<string, string> ToSource()
        {
            var options = new Dictionary<string, string>();
            foreach (var item in this.Items)
                options.Add(item.Key, item.Value);
            return options;
        }
    }
}
