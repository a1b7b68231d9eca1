/*
 * Holds one editable payment method. FromSource copies a PaymentMethod entity into notifying
 * properties, the user edits them, and ToSource builds a new entity from the current values. Name
 * and Description are checked against their data annotations each time they are set.
 * IsBuiltInMethod, IsAvailable, CanSetPaymentProvider and FiscalReceiptPaymentType are computed
 * from Id, IsEnabled, PaymentProvider and Options. For that reason the setters of those source
 * fields also raise change notifications for the computed properties.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using FiscalPaymentType = POSDeviceService.FiscalPrinterPaymentMethods;

namespace Manager.ViewModels
{
    /// <summary>
    /// MEF's NonShared policy gives every import or GetExportedValue call its own instance, so each
    /// row in the list has its own editor.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentMethodEditViewModel : ValidateViewModelBase<NullView>, IDisplayOrder, ISourceConverter<PaymentMethod>
    {
        private int id;
        private int displayOrder;
        private bool isEnabled;
        private bool isDeleted;
        private string description;
        private string name;
        private bool isClient;
        private bool isManager;
        private bool isPortal;
        private Guid? paymentProvider;
        /// <summary>
        /// Bit flags; FiscalReceiptPaymentType reads and writes only the FiscalReceiptMethod bit
        /// and leaves the other bits as they are.
        /// </summary>
        private PaymentMethodOptionType options;

        [Import]
        public ConfigurationViewModel Configuration { get; set; }

        public int Id
        {
            get
            {
                return this.id;
            }

            set
            {
                // IsBuiltInMethod depends only on Id, so bindings to it are refreshed after every
                // change of Id.
                this.SetProperty(ref id, value);
                RaisePropertyChanged("IsBuiltInMethod");
            }
        }

        /// <summary>
        /// SetPropertyAndValidate re-runs the Required and MaxLength(45) checks on each assignment,
        /// and that raises the errors-changed notification the parent list uses to check for
        /// duplicate names.
        /// </summary>
        [Required]
        [MaxLength(45)]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.SetPropertyAndValidate(ref this.name, value);
            }
        }

        [MaxLength(255)]
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.SetPropertyAndValidate(ref this.description, value);
            }
        }

        /// <summary>
        /// Order in which a payment method appears. 
        /// </summary> 
        public int DisplayOrder
        {
            get
            {
                return this.displayOrder;
            }
            set
            {
                this.SetProperty(ref this.displayOrder, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                this.SetProperty(ref this.isEnabled, value);
                // Both computed properties read IsEnabled, so they are re-announced here to keep
                // bound controls in step.
                this.RaisePropertyChanged("IsAvailable");
                this.RaisePropertyChanged("CanSetPaymentProvider");
            }
        }

        public bool IsDeleted
        {
            get
            {
                return this.isDeleted;
            }
            set
            {
                this.SetProperty(ref this.isDeleted, value);
            }
        }

        public bool IsClient
        {
            get
            {
                return this.isClient;
            }
            set
            {
                this.SetProperty(ref this.isClient, value);
            }
        }

        public bool IsManager
        {
            get
            {
                return this.isManager;
            }
            set
            {
                this.SetProperty(ref this.isManager, value);
            }
        }

        public bool IsPortal
        {
            get
            {
                return this.isPortal;
            }
            set
            {
                this.SetProperty(ref this.isPortal, value);
            }
        }

        public Guid? PaymentProvider
        {
            get
            {
                return paymentProvider;
            }
            set
            {
                this.SetProperty(ref paymentProvider, value);
                // CanSetPaymentProvider also depends on whether a provider Guid is present.
                this.RaisePropertyChanged("CanSetPaymentProvider");
            }
        }
            
        public PaymentMethodOptionType Options
        { 
            get { return this.options; }
            set { this.SetProperty(ref this.options, value); }
        }

        [IgnorePropertyModification]
        public int FiscalReceiptPaymentType
        {
            get
            {
                // Only two fiscal printer types are produced: with the flag set the value is
                // CreditCard, and without it the value is Cash.
                if (this.Options.HasFlag(PaymentMethodOptionType.FiscalReceiptMethod))
                    return (int)FiscalPaymentType.CreditCard;

                return (int)FiscalPaymentType.Cash;
            }
            set
            {
                // Setting CreditCard ORs the flag in. Any other value, including a type other than
                // Cash, clears it, so such a value reads back as Cash.
                if (value == (int)FiscalPaymentType.CreditCard)
                    this.Options |= PaymentMethodOptionType.FiscalReceiptMethod;
                else
                    this.Options &= ~PaymentMethodOptionType.FiscalReceiptMethod;
            }
        }

        [IgnorePropertyModification]
        public bool IsBuiltInMethod
        {
            get
            {
                // A negative Id marks a built-in method. New unsaved rows keep the default Id of
                // 0, which the list uses to allow removal.
                return this.Id < 0;
            }
        }

        [IgnorePropertyModification]
        public bool IsAvailable
        {
            // Built-in methods never count as available, even when enabled.
            get { return this.IsEnabled && !this.IsBuiltInMethod; }
        }

        [IgnorePropertyModification]
        public bool CanSetPaymentProvider
        {
            get
            {
                // Example: enabled with PaymentProvider null gives false; enabled with any Guid
                // gives true; disabled gives false either way.
                return this.IsEnabled && this.PaymentProvider.HasValue;                 
            }
        }

        public void FromSource(PaymentMethod source)
        {
            // Values are assigned through the property setters, so change notifications and
            // validation of Name and Description run during loading.
            if (source == null)
                throw new ArgumentNullException("source");
            this.Id = source.Id;
            this.Name = source.Name;
            this.Description = source.Description;
            this.IsEnabled = source.IsEnabled;
            this.DisplayOrder = source.DisplayOrder;
            this.IsDeleted = source.IsDeleted;
            this.IsPortal = source.IsPortal;
            this.IsClient = source.IsClient;
            this.IsManager = source.IsManager;
            this.Options = source.Options;
            this.PaymentProvider = source.PaymentProvider;

        }

        public PaymentMethod ToSource()
        {
            // A new entity is created on every call. The computed properties are not copied,
            // because they are rebuilt from Id, IsEnabled, PaymentProvider and Options.
            return new PaymentMethod()
            {
                Id = this.Id,
                Name = this.Name,
                Description = this.Description,
                DisplayOrder = this.DisplayOrder,
                IsEnabled = this.IsEnabled,
                IsClient = this.IsClient,
                IsDeleted = this.IsDeleted,
                IsManager = this.IsManager,
                IsPortal = this.IsPortal,
                Options = this.Options,
                PaymentProvider = this.PaymentProvider,
            };
        }
    }
}
