/*
 * Holds one invoice payment row for display: when it was created, the operator and register names,
 * the payment method id and name, and the amount. Each property raises change notification through
 * SetProperty, so bound views update as values are assigned. The three locators for operators,
 * payment methods and registers are filled by MEF imports and are private.
 */
using System;
using System.ComponentModel.Composition;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InvoicePaymentViewModel : PropertyChangedBase
    {

        private DateTime createdTime;
        private string operatorName;
        private string registerName;
        /// <summary>
        /// Nullable, so a payment can carry no payment method id while still having a name.
        /// </summary>
        private int? paymentMethodId;
        private string paymentMethodName;
        private decimal amount;


        public InvoicePaymentViewModel()
        {


        }

        /// <summary>
        /// The locators are assigned by MEF after construction, so they are not available inside
        /// the constructor.
        /// </summary>
        [Import]
        IViewModelLocator<IUserOperatorViewModel> UserOperatorLocator {get;set;}

        [Import]
        IViewModelLocator<PaymentMethodViewModel> PaymentMethodViewModelLocator { get; set; }

        [Import]
        IViewModelLocator<RegisterViewModel> RegisterLocator { get; set; }

        public DateTime CreatedTime
        {
            get => createdTime;
            set => SetProperty(ref createdTime, value);
        }

        public string OperatorName
        {
            get => operatorName;
            set => SetProperty(ref operatorName, value);
        }

        public string RegisterName
        {
            get => registerName;
            set => SetProperty(ref registerName, value);
        }

        public int? PaymentMethodId
        {
            get => paymentMethodId;
            set => SetProperty(ref paymentMethodId, value);
        }

        
        public string PaymentMethodName
        {
            get => paymentMethodName;
            set => SetProperty(ref paymentMethodName, value);
        }

      
        public decimal Amount
        {
            get => amount;
            set => SetProperty(ref amount, value);
        }
    }
}
