/*
 * Holds the criteria for filtering invoices. The status and payment-method properties carry
 * FilterProperty attributes that pair each with an entity field and an equality operator. A null
 * value leaves that criterion unset. It also exposes the payment methods and a trimmed set of
 * record-count choices for the filter view.
 */
using DataInterfaces;
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Manager.ViewModels
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class InvoiceFilterViewModel : TransactionFilterViewModelBase<ProductOrdersFilterView>
    {
        [Import]
        public PaymentMethodsViewModel PaymentMethodsViewModel { get; set; }
        #region ctor
        [ImportingConstructor]
        public InvoiceFilterViewModel(ProductOrdersFilterView view) : base(view)
        {
        }
        #endregion

        private InvoiceStatus? invoiceStatus;
        [FilterProperty("Status", Op.Eq)]
        public InvoiceStatus? InvoiceStatus { get => invoiceStatus; set => SetProperty(ref invoiceStatus, value); }

        private int? invoicePaymentMethod;
        [FilterProperty("PaymentMethodId", Op.Eq)]
        public int? InvoicePaymentMethod { get => invoicePaymentMethod; set => SetProperty(ref invoicePaymentMethod, value); }

        /// <summary>
        /// Drops the int.MaxValue entry from the localized record-count choices. For example, keys
        /// 100 and int.MaxValue leave only 100.
        /// </summary>
        public Dictionary<int, string> MaxRecords { get => LocalizationService.MaxRecords.Where(x => x.Key < int.MaxValue).ToDictionary(x => x.Key, y => y.Value); }

        public List<PaymentMethodsViewModel> PaymentMethods { get; set; }
    }
}
