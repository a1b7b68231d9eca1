/*
 * Product order screen variant with user selection switched off. When an order is accepted, it
 * stores the order and payments in AcceptedOrder and AcceptedPayments, runs OrderAcceptedCommand
 * if that is set and executable, then continues with the base handling. ShouldInvoice, true by
 * default, decides whether the base invoice step runs or a completed task with a null invoice is
 * returned.
 */
using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib;
using SkinInterfaces;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class UserProductOrderViewModel : ProductOrderViewModel
    {
        #region Fields

        private bool shouldInvoice = true;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public UserProductOrderViewModel(ProductOrderView view)
            : base(view)
        {
            // Disables user selection from construction on.
            this.DisallowUserSelection = true;
        }

        #endregion

        #region Properties

        public bool ShouldInvoice
        {
            get { return this.shouldInvoice; }
            set { SetProperty(ref this.shouldInvoice, value); }
        }

        public IExecutionChangedAwareCommand OrderAcceptedCommand
        {
            get;
            set;
        }

        #endregion

        #region Overrides

        protected override Task<Invoice> OnOrderInvoice(ProductOrder order, System.Collections.Generic.IEnumerable<Payment> payments, bool receiptOverride)
        {
            // With ShouldInvoice false, no invoice is made and the task completes at once with
            // null.
            return this.ShouldInvoice ? base.OnOrderInvoice(order, payments, receiptOverride) : Task.FromResult(default(Invoice));
        }

        public ProductOrder AcceptedOrder
        {
            get; protected set;
        }

        public System.Collections.Generic.IEnumerable<Payment> AcceptedPayments
        {
            get; protected set;
        }

        protected override Task OnOrderAccepted(ProductOrder order, System.Collections.Generic.IEnumerable<Payment> payments)
        {
            // Stored before the command runs, so the command can read them.
            this.AcceptedOrder = order;
            this.AcceptedPayments = payments;

            // A null command counts as not executable; Execute is given null as its parameter.
            if (this.OrderAcceptedCommand?.CanExecute(null) ?? false)
                this.OrderAcceptedCommand?.Execute(null);

            return base.OnOrderAccepted(order, payments);
        }

        #endregion
    }
}
