/*
 * Filter settings for the register-transactions list, adding an optional transaction Type to the
 * shared transaction filter fields. GetFilters reuses the base filters but drops any filter on
 * UserId and caps the results at MaximumResults. GetExtenedFilter instead packs the creator, date
 * range, type and limit into a RegisterTransactionInfoFilter.
 */
using Manager.Views;
using ServerService;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using SharedLib;

namespace Manager.ViewModels
{
    [Export]
    public class RegisterTransactionsFilterViewModel : TransactionFilterViewModelBase<RegisterTransactionsFilterView>
    {
        private RegisterTransactionType? type;

        [ImportingConstructor]
        public RegisterTransactionsFilterViewModel(RegisterTransactionsFilterView view)
            : base(view)
        {
        }

        /// <summary>
        /// The attribute maps this property to an equality filter on Type.
        /// </summary>
        [FilterProperty(nameof(Type), Op.EqualTo)]
        public RegisterTransactionType? Type
        {
            get { return this.type; }
            set { SetProperty(ref this.type, value); }
        }

        public override IFilterSet GetFilters()
        {
            // Any base filter on UserId is removed, so it never reaches this query; Take carries
            // the result limit.
            return new FilterSet(base.GetFilters().Where(x => x.PropertyName != "UserId")) { Take = this.MaximumResults };
        }

        public RegisterTransactionInfoFilter GetExtenedFilter()
        {
            return new RegisterTransactionInfoFilter() { CreatedById = this.CreatedById, Take = this.MaximumResults, End = this.ToDate, Start = this.FromDate, Type = this.Type };
        }
    }
}
