/*
 * List of payment providers. HasModifications is true if the list or any provider has changed, and
 * each provider in turn checks its options. Resetting goes down the same chain. The payment method
 * list takes the first provider's Guid from here, and uses SelectedItem as the source for the
 * options dialog.
 */
using Welvinex.Web.Api.Models;
using SharedLib;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentProvidersViewModel : ItemsListViewModelBase<PaymentProviderViewModel, NullView>
    {
        [IgnorePropertyModification]
        public override bool HasModifications
        {
            get
            {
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
    }
}
