/*
 * Manages the list of payment method editors together with two imported parts: the payment
 * provider list and the provider-wide settings. HasModifications and OnResetModifications span all
 * three, so saving or resetting the list covers the provider data too. Adding a method can assign
 * the first known provider, and name changes are checked case-insensitively against the other
 * rows. The edit-provider command opens a dialog on a copy of the selected provider's options. If
 * the dialog is accepted, the edited values are written back into that provider by option name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using Welvinex.DAL.Entities;
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using Manager.Views;

namespace Manager.ViewModels
{
    [Export]
    public class PaymentMethodsEditViewModel : ItemsListViewModelBase<PaymentMethodEditViewModel, PaymentsMethodsEditView>
    {
        [ImportingConstructor]
        public PaymentMethodsEditViewModel(PaymentsMethodsEditView view)
          : base(view)
        {
            // These base-class switches turn on order numbering, validation of new rows,
            // modification tracking and tracking of item property changes. OnAddCommand reads two
            // of them.
            this.IsUpdatingItemOrder = true;
            this.IsValidatingNewItems = true;
            this.IsTrackingModifications = true;
            this.IsItemsPropertyChangeTracking = true;
        }

        public ConfigurationViewModel Parent { get; set; }

        [Import]
        private LocalizationService LocalizationService { get; set; }
        [Import]
        private CompositionService CompositionService { get; set; }
        [Import]
        private ManagerMessageService MessageService { get; set; }

        protected override bool OnCanDeleteCommand(object param)
        {
            // Rows can never be deleted here; only unsaved rows can be removed.
            return false;
        }

        protected override bool OnCanRemoveCommand(object parameter)
        {
            // With no selection the comparison is null against 0, which is false. Rows made by
            // OnCreateNew keep Id 0 and so stay removable until saved.
            return this.SelectedItem?.Id == 0;
        }

        protected override void OnAddCommand(object parameter)
        {
            var editItem = OnCreateNew();

            // The parameter selects the kind of method. A value of 1 creates a provider-backed
            // method, and a null parameter converts to 0.
            var pt = Convert.ToInt32(parameter);
            if (pt == 1)
            {
                // With an empty provider list, FirstOrDefault gives null and the ?. chain leaves
                // PaymentProvider null, so CanSetPaymentProvider stays false.
                editItem.PaymentProvider = PaymentProviders.Items.FirstOrDefault()?.PaymentProvider.Guid;
            }


            this.Add(editItem);
            if (this.IsValidatingNewItems)
                (editItem as IValidateViewModelBase)?.Validate();
            if (this.IsUpdatingItemOrder)
                base.UpdateOrderIfReqired(editItem);
        }

        protected override PaymentMethodEditViewModel OnCreateNew()
        {
            // New methods start enabled and shown in the manager, with Id left at 0.
            return new PaymentMethodEditViewModel() { IsEnabled = true, IsManager = true };
        }

        protected override void OnItemErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            PaymentMethodEditViewModel modifiedItem = sender as PaymentMethodEditViewModel;

            // Only errors for Name with a non-blank value trigger the duplicate check; blank names
            // are left to the Required rule.
            if (modifiedItem != null && e.PropertyName == "Name" && !string.IsNullOrWhiteSpace(modifiedItem.Name))
            {
                var existingItems = this.Items
                    .Where(existing => !string.IsNullOrWhiteSpace(existing.Name));

                // The comparison ignores case, so "Cash" next to an existing "cash" puts the
                // localized VE_NAME_USED error on the row being edited. The row is never compared
                // with itself.
                if (existingItems
                    .Any(exisitng => exisitng != modifiedItem && string.Compare(exisitng.Name, modifiedItem.Name, true) == 0))
                {
                    string message = LocalizationService.Loc("VE_NAME_USED");
                    modifiedItem.AddError(e.PropertyName, message);
                }
            }

            // The base handler runs in every case, including after the duplicate error has been
            // added.
            base.OnItemErrorsChanged(sender, e);
        }

        [IgnorePropertyModification]
        public override bool HasModifications
        {
            get
            {
                // The list counts as modified when its own rows, the provider list or the provider
                // settings have changes. An import that is null counts as unmodified.
                if (!base.HasModifications)
                {
                    if (!(this.PaymentProviders?.HasModifications ?? false))
                        return this.PaymentProvidersConfig?.HasModifications ?? false;
                    return true;
                }

                return true;
            }
        }

        protected override void OnResetModifications()
        {
            // Resets the list first, then the provider list and the settings, so HasModifications
            // returns false afterwards.
            base.OnResetModifications();
            PaymentProviders?.ResetModifications();
            PaymentProvidersConfig?.ResetModifications();
        }

        [IgnorePropertyModification]
        [Import]
        public PaymentProvidersViewModel PaymentProviders { get; protected set; }

        [IgnorePropertyModification]
        [Import]
        public PaymentProvidersConfigViewModel PaymentProvidersConfig { get; protected set; }

        IExecutionChangedAwareCommand editPaymentProviderCommand;
        public IExecutionChangedAwareCommand EditPaymentProviderCommand
        { 
            get
            {
                // The command is created on first access and kept for later reads.
                if (this.editPaymentProviderCommand == null)
                    this.editPaymentProviderCommand = new ClaimAwareCommand<object, object>(OnCanEditPaymentProviderCommand, OnEditPaymentProviderCommand);
                return this.editPaymentProviderCommand;
            }
            set { SetProperty(ref this.editPaymentProviderCommand, value); }
        }

        public bool OnCanEditPaymentProviderCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Being async void, nothing awaits this method, so every exception is caught below and
        /// shown through the message service.
        /// </summary>
        public async void OnEditPaymentProviderCommand(object parameter)
        {
            try
            {
                var editContext = CompositionService.GetExportedValue<PaymentProviderOptionsEditContext>();
                var editModel = CompositionService.GetExportedValue<PaymentProviderOptionsViewModel>();
                // The dialog edits copies of the selected provider's options. Resetting after
                // loading keeps the loaded values from counting as edits.
                editModel.FromSource(this.PaymentProviders.SelectedItem);
                editModel.ResetModifications();
              

                editContext.EditContext = editModel;

                // Validating before the dialog opens lets the accept command start disabled when a
                // required Value is empty.
                editContext.EditContext.Validate();
                
                // A null dialog result is treated as cancel.
                var savePaymentMethod = (await editContext.ShowDialogAsync()).GetValueOrDefault();

                if (savePaymentMethod)
                {
                    if (editModel.HasModifications)
                    {
                        foreach (var item in editModel.Items)
                        {
                            // Values are matched back by Name. Single throws when no option, or
                            // more than one, has that name, and the catch block then reports it.
                            var dest = this.PaymentProviders.SelectedItem.Items.Where(a => a.Name == item.Name).Single();
                            dest.Value = item.Value;
                        }
                    }
                }

            }
            catch (Exception x)
            {
                await MessageService.ShowExceptionMessageAsync(x);
            }
        }
    }
}
