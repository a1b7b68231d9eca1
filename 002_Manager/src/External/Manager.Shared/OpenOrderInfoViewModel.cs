/*
 * Summarises one open product order for the manager's list: status, customer, invoice and
 * outstanding amounts, the host that placed it, the user note, and its product lines. Several
 * values are derived rather than stored. IsAccepted comes from Status, IsPaid from Outstanding,
 * and ItemQuantity and Product from Products. User, OrderHost and PreferedPaymentMethod are
 * resolved by id through imported locators on every read. PaymentMethods builds a comma-separated
 * text once and caches it. OnResetCommands refreshes the order's commands, recomputes ShowAccept
 * and ShowVoid, and then resets each product line, so Products must be assigned before commands
 * are reset.
 */
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using SharedLib;
using Welvinex.DAL.Entities;
using SkinInterfaces;
using Manager.Services;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OpenOrderInfoViewModel : ViewModel
    {
        #region Imports

        /// <summary>
        /// MEF fills these imports after construction, so the lookup properties below only work
        /// once composition has completed.
        /// </summary>
        [Import]
        private IViewModelLocator<IUserMemberViewModel> UserLocator { get; set; }

        [Import]
        private LocalizationService LocalizationService { get; set; }

        [Import]
        private IViewModelLocator<PaymentMethodViewModel> PaymentMethodLocator { get; set; }

        [Import]
        private IHostViewModelLocator HostLocator { get; set; }
        #endregion Imports

        #region Private Fields

        private OrderStatus status;
        private Int32 userId;
        private Int32 productOrderId;
        private Int32? invoiceId;
        private InvoiceStatus? invoiceStatus;
        private Decimal outstanding;
        private Decimal total;
        private int? orderHostId;
        private DateTime createdTime;
        private int? preferedPaymentMethodId;
        private bool isDelivered;
        private string userNote;
        private bool showAccept = false;
        private bool showVoid = false;
        private String paymentMethods;
        #endregion Private Fields

        #region Public Properties
        public Int32 ProductOrderId
        {
            get { return productOrderId; }
            set
            {
                SetProperty(ref productOrderId, value, () => ProductOrderId);
            }
        }

        public Int32 UserId
        {
            get { return userId; }
            set
            {
                SetProperty(ref userId, value, () => UserId);
            }
        }

        public Int32? InvoiceId
        {
            get { return invoiceId; }
            set
            {
                SetProperty(ref invoiceId, value, () => InvoiceId);
            }
        }

        public InvoiceStatus? InvoiceStatus
        {
            get { return invoiceStatus; }
            set
            {
                SetProperty(ref invoiceStatus, value, () => InvoiceStatus);
            }
        }

        public Decimal Outstanding
        {
            get { return outstanding; }
            set
            {
                SetProperty(ref outstanding, value, () => Outstanding);
                // IsPaid is computed from Outstanding, so it is announced here whenever
                // Outstanding is set.
                RaisePropertyChanged(() => IsPaid);
            }
        }

        public Decimal Total
        {
            get { return total; }
            set
            {
                SetProperty(ref total, value, () => Total);
            }
        }
        public DateTime CreatedTime
        {
            get { return createdTime; }
            set
            {
                SetProperty(ref createdTime, value, () => CreatedTime);
            }
        }

        public Int32? OrderHostId
        {
            get { return orderHostId; }
            set
            {
                SetProperty(ref orderHostId, value, () => OrderHostId);
            }
        }

        public OrderStatus Status
        {
            get { return status; }
            set
            {
                SetProperty(ref status, value, () => Status);
                // IsAccepted depends only on Status, so it is raised alongside it; the open orders
                // list sorts on it.
                RaisePropertyChanged(() => IsAccepted);
            }
        }

        public Boolean IsAccepted
        {
            // Only ReadyForDelivery counts as accepted; every other status, including NotAccepted,
            // gives false.
            get { return (Status == OrderStatus.ReadyForDelivery); }
        }

        public Boolean IsDelivered
        {
            get { return isDelivered; }
            set
            {
                SetProperty(ref isDelivered, value, () => IsDelivered);
            }
        }
        public Boolean IsPaid
        {
            // Zero or a negative outstanding amount counts as paid. For example, an overpayment
            // leaving -1.50 still yields true.
            get { return Outstanding <= 0; }
        }

        public int? PreferedPaymentMethodId
        {
            get { return preferedPaymentMethodId; }
            set
            {
                SetProperty(ref preferedPaymentMethodId, value, () => PreferedPaymentMethodId);
            }
        }
        public Int32 ItemQuantity
        {
            get
            {
                // Counts only lines that are not part of a bundle, truncating each quantity to int
                // before summing. For example, lines of 2.5 and 1 give 2 + 1 = 3. With no lines,
                // DefaultIfEmpty makes the result 0.
                return Products.Where(a => !a.BundleLineId.HasValue).Select(p => (int)p.Quantity).DefaultIfEmpty().Sum();
            }
        }
        public String UserNote
        {
            get
            {
                return userNote;
            }
            set
            {
                SetProperty(ref userNote, value, () => UserNote);
                RaisePropertyChanged(() => HasUserNote);
            }
        }
        public Boolean HasUserNote
        {
            get
            {
                return !String.IsNullOrWhiteSpace(UserNote);
            }
        }

        public OpenOrderInfoProductViewModel Product
        {
            // The first product line, or null when the order has no lines.
            get { return Products.FirstOrDefault(); }
        }

        public PaymentMethodViewModel PreferedPaymentMethod
        {
            // Resolved through the locator on every read; with no preferred id this gives null
            // without a lookup.
            get
            {
                if (PreferedPaymentMethodId.HasValue)
                {
                    return PaymentMethodLocator.TryGetViewModel(PreferedPaymentMethodId.Value);
                }
                return null;
            }
        }

        public IUserMemberViewModel User
        {
            // Looked up on every read, so it reflects whatever the locator currently holds for
            // UserId.
            get { return UserLocator.TryGetViewModel(UserId); }
        }

        public IHostViewModel OrderHost
        {
            get
            {
                // A null host id means no host is associated, so null is returned without a
                // lookup.
                if (orderHostId != null)
                {
                    return HostLocator.TryGetViewModel(orderHostId.Value);
                }
                return null;
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so replacing the list does not
        /// re-announce ItemQuantity, Product or PaymentMethods.
        /// </summary>
        public IEnumerable<OpenOrderInfoProductViewModel> Products { get; set; }

        #endregion Public Properties

        #region Commands
        /// <summary>
        /// Assigned from outside. Any of them may be null, which OnResetCommands tolerates.
        /// </summary>
        public IExecutionChangedAwareCommand AcceptCommand { get; set; }
        public IExecutionChangedAwareCommand CancelCommand { get; set; }
        public IExecutionChangedAwareCommand CompleteCommand { get; set; }
        public IExecutionChangedAwareCommand VoidCommand { get; set; }
        public IExecutionChangedAwareCommand PayCommand { get; set; }
        public IExecutionChangedAwareCommand ViewCommand { get; set; }
        public IExecutionChangedAwareCommand ActionCommand { get; set; }
        public IExecutionChangedAwareCommand DeliverAllCommand { get; set; }
        #endregion Commands

        /// <summary>
        /// The setter is private and only OnResetCommands assigns it, so the value stays false
        /// until the first reset.
        /// </summary>
        public Boolean ShowAccept
        {
            get
            {
                return showAccept;
            }
            private set
            {
                SetProperty(ref showAccept, value, () => ShowAccept);
            }
        }

        public Boolean ShowVoid
        {
            get
            {
                return showVoid;
            }
            private set
            {
                SetProperty(ref showVoid, value, () => ShowVoid);
            }
        }

        /// <summary>
        /// The text is built only while the backing field is null or empty. After that it is
        /// reused, so later changes to the preferred method or the lines show up only after the
        /// setter clears the field. If nothing applies, the join yields an empty string and the
        /// text is rebuilt on the next read.
        /// </summary>
        public String PaymentMethods
        {
            get
            {
                if (String.IsNullOrEmpty(paymentMethods))
                {
                    List<String> paymentMethodDisplay = new List<String>();

                    if (PreferedPaymentMethodId.HasValue)
                    {
                        Int32 prefId = PreferedPaymentMethodId.Value;

                        // Negative ids are cast to PaymentMethodType values and localized.
                        // Non-negative ids are looked up as configured payment methods.
                        if (prefId < 0)
                        {
                            // Display the localized string of the built-in payment method type
                            paymentMethodDisplay.Add(LocalizationService.Loc((PaymentMethodType)prefId));
                        }
                        else
                        {
                            // An id the locator does not know adds nothing to the list.
                            PaymentMethodViewModel payment = PaymentMethodLocator.TryGetViewModel(PreferedPaymentMethodId.Value);
                            if (payment != null)
                            {
                                paymentMethodDisplay.Add(payment.DisplayName);
                            }
                        }
                    }

                    // Any number of GameTime-paid lines adds the voucher entry only once.
                    if (Products.Where(a => a.PayType == OrderLinePayType.GameTime).Count() > 0)
                    {
                        paymentMethodDisplay.Add(LocalizationService.Loc(PaymentMethodType.Voucher));
                    }

                    // For example, a preferred method plus one GameTime line gives "<method name>,
                    // <voucher text>".
                    paymentMethods = String.Join(", ", paymentMethodDisplay);
                }
                return paymentMethods;
            }
            set
            {
                SetProperty(ref paymentMethods, value, () => PaymentMethods);
            }
        }
        #region Overrideables

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            AcceptCommand?.RaiseCanExecuteChanged();
            CancelCommand?.RaiseCanExecuteChanged();
            CompleteCommand?.RaiseCanExecuteChanged();
            PayCommand?.RaiseCanExecuteChanged();
            VoidCommand?.RaiseCanExecuteChanged();
            DeliverAllCommand?.RaiseCanExecuteChanged();
            ActionCommand?.RaiseCanExecuteChanged();

            //bools
            ShowAccept = Status == OrderStatus.NotAccepted;
            // Void is offered whenever an invoice exists, regardless of payment or status.
            ShowVoid = InvoiceId.HasValue;

            // Cascades the reset to every line so their delivery commands re-evaluate together
            // with the order's commands.
            Products.ToList().ForEach(pr =>
            {
                pr.ResetCommands();
            });
        }

        #endregion Overrideables
    }
}
