/*
 * Filter for the deposit transaction list: it adds an optional transaction type to the common
 * date, user, creator and result-limit fields of the base filter. GetExtenedFilter copies these
 * into the server's DepositTransactionInfoFilter, mapping FromDate to Start, ToDate to End and
 * MaximumResults to Take.
 */
using Manager.Views;
using ServerService;
using SharedLib;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DepositTransactionsFilterViewModel : TransactionFilterViewModelBase<DepositTransactionsFilterView>
    {
        [ImportingConstructor]
        public DepositTransactionsFilterViewModel(DepositTransactionsFilterView view) : base(view)
        {
        }

        #region Type

        private DepositTransactionType? type;

        /// <summary>
        /// Nullable, so the type filter can be left unset; the attribute links it to the Type field
        /// of DepositTransactionInfo.
        /// </summary>
        [FilterProperty(nameof(DepositTransactionInfo.Type))]
        public DepositTransactionType? Type
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        #endregion

        public ServerService.DepositTransactionInfoFilter GetExtenedFilter()
        {
            return new ServerService.DepositTransactionInfoFilter
            {
                CreatedById = CreatedById,
                Take = MaximumResults,
                End = ToDate,
                Start = FromDate,
                Type = Type,
                UserId = UserId
            };
        }
    }
}
