using Welvinex.DAL.Entities;
using ServerService.Reporting;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    /// <summary>
    /// The payment states an invoice list shows.
    /// </summary>
    [Flags]
    public enum InvoiceFilterStatus
    {
        Paid = 1,
        UnPaid = 2,
        Refunded = 4,
        All = Paid | UnPaid | Refunded,
    }

    /// <summary>
    /// The refunds made when an invoice was voided.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InvoiceRefundsViewModel : ItemsListViewModelBaseOfType<RefundDTO, NullView>
    {
    }

    /// <summary>
    /// View model of an invoice: its lines, payments and refunds, and what is left to pay.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InvoiceViewModel : ViewModel
    {
        #region Fields

        private bool isChecked;
        private bool isVoided;
        private InvoiceStatus invoiceStatus;
        private decimal total;
        private decimal outstanding;

        #endregion

        #region Imports

        [Import]
        private IViewModelLocator<IUserMemberViewModel> UserLocator { get; set; }

        [Import]
        private IViewModelLocator<PaymentMethodViewModel> PaymentMethodLocator { get; set; }

        [Import]
        private Manager.Services.LocalizationService LocalizationService { get; set; }

        [Import]
        public InvoicePaymentsViewModel InvoicePaymentsViewModel { get; protected set; }

        [Import]
        public InvoiceRefundsViewModel InvoiceRefundsViewModel { get; protected set; }

        #endregion

        #region Properties

        public int InvoiceId { get; private set; }

        public int UserId { get; private set; }

        public IUserMemberViewModel User => UserLocator.TryGetViewModel(UserId);

        public string RegisterName { get; private set; }

        public DateTime CreatedTime { get; private set; }

        public decimal Total
        {
            get => total;
            private set => SetProperty(ref total, value);
        }

        public decimal Outstanding
        {
            get => outstanding;
            private set => SetProperty(ref outstanding, value);
        }

        public InvoiceStatus InvoiceStatus
        {
            get => invoiceStatus;
            private set => SetProperty(ref invoiceStatus, value);
        }

        public bool IsVoided
        {
            get => isVoided;
            set => SetProperty(ref isVoided, value);
        }

        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value);
        }

        public IEnumerable<InvoiceLine> InvoiceLines { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the initializer on the view model and returns it.
        /// </summary>
        public InvoiceViewModel Init(Action<InvoiceViewModel> initializer)
        {
            initializer(this);
            return this;
        }

        public void FromSource(Invoice source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            InvoiceId = source.Id;
            UserId = source.UserId;
            CreatedTime = source.CreatedTime;
            RegisterName = source.Register?.Name;
            Total = source.Total;
            IsVoided = source.IsVoided;
            InvoiceStatus = source.Status;
            Outstanding = source.IsVoided ? 0 : source.Total - source.InvoicePayments.Sum(x => x.Amount);
            InvoiceLines = source.InvoiceLines.Where(x => !x.IsDeleted).ToList();
            InvoicePaymentsViewModel.InitFrom(source.InvoicePayments.Select(x => new InvoicePaymentViewModel
            {
                CreatedTime = x.CreatedTime,
                Amount = x.Amount,
                PaymentMethodId = x.Payment?.PaymentMethodId,
                PaymentMethodName = PaymentMethodName(x.Payment?.PaymentMethodId ?? 0),
                RegisterName = RegisterName,
            }));
            RaisePropertyChanged(string.Empty);
        }

        public void AddRefund(RefundDTO refund)
        {
            InvoiceRefundsViewModel.Add(refund);
        }

        private string PaymentMethodName(int paymentMethodId)
        {
            return paymentMethodId < 0
                ? LocalizationService.Loc((PaymentMethodType)paymentMethodId)
                : PaymentMethodLocator.TryGetViewModel(paymentMethodId)?.DisplayName;
        }

        #endregion
    }
}
