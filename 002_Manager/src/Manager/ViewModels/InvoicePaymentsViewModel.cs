using System.ComponentModel.Composition;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// A list view model of InvoicePaymentViewModel items with no view; all behaviour comes from
    /// its base class.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InvoicePaymentsViewModel : ItemsListViewModelBaseOfType<InvoicePaymentViewModel, NullView>
    {

        public InvoicePaymentsViewModel() { }
    }
}
