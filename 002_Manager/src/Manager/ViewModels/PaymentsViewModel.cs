using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    /// <summary>
    /// An amount paid with a payment method.
    /// </summary>
    public class PaymentViewModel : PropertyChangedBase
    {
        private decimal amount;

        public decimal Amount
        {
            get => amount;
            set => SetProperty(ref amount, value);
        }

        public int PaymentMethodId { get; set; }

        public PaymentMethodViewModel PaymentMethod { get; set; }
    }

    /// <summary>
    /// The payments of a combined payment and how much of the required total they pay.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentsViewModel : ItemsListViewModelBase<PaymentViewModel, PaymentsView>
    {
        private decimal totalRequired;
        private decimal totalPaid;

        [ImportingConstructor]
        public PaymentsViewModel(PaymentsView view) : base(view)
        {
            IsItemsPropertyChangeTracking = true;
        }

        /// <summary>
        /// Occurs when a payment is added, changed or removed.
        /// </summary>
        public event EventHandler PaymentsChanged;

        [IgnorePropertyModification]
        public decimal TotalRequired
        {
            get => totalRequired;
            set
            {
                SetProperty(ref totalRequired, value);
                RaisePropertyChanged(nameof(IsFulFielld));
            }
        }

        [IgnorePropertyModification]
        public decimal TotalPaid
        {
            get => totalPaid;
            private set
            {
                SetProperty(ref totalPaid, value);
                RaisePropertyChanged(nameof(IsFulFielld));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the payments cover the required total.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsFulFielld => TotalPaid >= TotalRequired;

        /// <summary>
        /// Gets the payments, the last ones lowered so that together they pay no more than the required total; what was
        /// received stays in the amount received.
        /// </summary>
        public List<Payment> GetPayments()
        {
            var left = TotalRequired;
            var payments = new List<Payment>();
            foreach (var item in Items.Where(x => x.Amount > 0))
            {
                var amount = Math.Min(item.Amount, left);
                left -= amount;
                payments.Add(new Payment { PaymentMethodId = item.PaymentMethodId, Amount = amount, AmountReceived = item.Amount });
            }

            return payments;
        }

        private void OnPaymentsChanged()
        {
            TotalPaid = Items.Sum(x => x.Amount);
            PaymentsChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnAdded(PaymentViewModel item)
        {
            base.OnAdded(item);
            OnPaymentsChanged();
        }

        protected override void OnRemoved(PaymentViewModel item)
        {
            base.OnRemoved(item);
            OnPaymentsChanged();
        }

        protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnItemPropertyChanged(sender, e);
            OnPaymentsChanged();
        }
    }
}
