/*
 * Editable list of provider options used as the model of the options dialog. HasModifications and
 * IsValid combine the list's own state with every item's state. Validate checks each item before
 * the list itself. FromSource appends copies of a provider's options, and each change in errors
 * raises IsValid so the dialog re-checks its accept command.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentProviderOptionsViewModel : ItemsListViewModelBase<PaymentProviderOptionViewModel, NullView>
    {
        [ImportingConstructor]
        public PaymentProviderOptionsViewModel()
        {
            // Tracking is on so that the caller's ResetModifications call sets a baseline after
            // loading.
            this.IsTrackingModifications = true;
        }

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

        public override bool IsValid 
        {
            get 
            {
                if (base.IsValid)
                    return this.Items.Where(a => !a.IsValid).Count() == 0;
                return false;
            }
        }

        public override bool Validate()
        {
            // Validates each item first, then returns the list-level result.
            this.Items.ToList().ForEach(a => a.Validate());
            return base.Validate();
        }

        protected override void OnResetModifications()
        {
            base.OnResetModifications();
            this.Items.ToList().ForEach(a => a.ResetModifications());
        }

        public void FromSource(PaymentProviderViewModel source)
        {
            // A null provider is rejected before any item is added.
            if (source == null)
                throw new ArgumentException("source");

            // Items are appended without clearing the list first. The caller takes a fresh
            // NonShared instance for each dialog. Only Name and Value are copied, and Name is the
            // field used to match values back.
            foreach (var item in source.Items)
            {
                var optionItem = new PaymentProviderOptionViewModel();
                optionItem.Name = item.Name;
                optionItem.Value = item.Value;
                this.AddInternal(optionItem, true, true, true, true);
            }
        }

        protected override void OnErrorsChanged(System.ComponentModel.DataErrorsChangedEventArgs args)
        {
            base.OnErrorsChanged(args);
            // Lets the dialog, which listens for "IsValid", refresh its accept command after every
            // change in errors.
            this.RaisePropertyChanged("IsValid");
        }
    }
}
