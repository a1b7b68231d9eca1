using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    /// <summary>
    /// The views of the sales module.
    /// </summary>
    public enum SalesViewType
    {
        Sales,
        Invoices,
        DepositTransactions,
        RegisterTransactions,
        StockManagement,
        StockTransactions,
        OpenOrders,
    }

    /// <summary>
    /// View model of the sales module: the sale, the sales records and stock, and which of them the operator sees.
    /// </summary>
    [Export]
    public class SalesViewModel : ViewModel
    {
        #region Fields

        private SalesViewType currentViewType;
        private bool canViewInvoices;
        private bool canViewDeposits;
        private bool canViewRegisterTransactions;
        private bool canViewStock;
        private bool canViewStockTransactions;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the operator switches to another view.
        /// </summary>
        public event EventHandler ViewTypeChanged;

        #endregion

        #region Imports

        [Import]
        public ProductOrderViewModel ProductOrderViewModel { get; protected set; }

        [Import]
        public InvoicesViewModel InvoicesViewModel { get; protected set; }

        [Import]
        public DepositTransactionsViewModel DepositTransactionsViewModel { get; protected set; }

        [Import]
        public RegisterTransactionsViewModel RegisterTransactionsViewModel { get; protected set; }

        [Import]
        public StockManagementViewModel StockManagementViewModel { get; protected set; }

        [Import]
        public StockTransactionsViewModel StockTransactionsViewModel { get; protected set; }

        [Import]
        public OpenOrdersViewModel OpenOrdersViewModel { get; protected set; }

        #endregion

        #region Properties

        public SalesViewType CurrentViewType
        {
            get { return currentViewType; }
            set
            {
                if (SetProperty(ref currentViewType, value))
                    ViewTypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanViewInvoices
        {
            get { return canViewInvoices; }
            set { SetProperty(ref canViewInvoices, value); }
        }

        public bool CanViewDeposits
        {
            get { return canViewDeposits; }
            set { SetProperty(ref canViewDeposits, value); }
        }

        public bool CanViewRegisterTransactions
        {
            get { return canViewRegisterTransactions; }
            set { SetProperty(ref canViewRegisterTransactions, value); }
        }

        public bool CanViewStock
        {
            get { return canViewStock; }
            set { SetProperty(ref canViewStock, value); }
        }

        public bool CanViewStockTransactions
        {
            get { return canViewStockTransactions; }
            set { SetProperty(ref canViewStockTransactions, value); }
        }

        #endregion

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            ProductOrderViewModel.ResetCommands();
            InvoicesViewModel.ResetCommands();
            DepositTransactionsViewModel.ResetCommands();
        }
    }
}
