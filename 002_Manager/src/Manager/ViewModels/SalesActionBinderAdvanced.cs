/*
 * Sales action menu item that also carries a PaymentMethodsViewModel in Model, a plain property
 * with no change notification.
 */
namespace Manager.ViewModels
{
    public class SalesActionBinderAdvanced : SalesActionBinder
    {
        public SalesActionBinderAdvanced()
        {

        }

        #region Properties

        public PaymentMethodsViewModel Model
        {
            get;
            set;
        }

        #endregion
    }
}
