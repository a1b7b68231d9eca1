/*
 * Provider-wide payment settings: whether custom values are allowed, a minimum amount, and success
 * and cancel URLs. Every setter goes through SetPropertyAndValidate, so each change re-runs the
 * annotations on that property. Only the URL properties carry an annotation,
 * UrlNullEmptyValidation. The payment method list imports this model, includes its
 * HasModifications in its own, and resets it together with its other parts.
 */
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;
using SharedLib;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
namespace Manager.ViewModels
{
    [Export]
    public class PaymentProvidersConfigViewModel : TrackModificationsViewModel<NullView>
    {
        bool allowCustomValue;
        decimal minimumAmount;
        string paymentSuccessUrl;
        string paymentCancelUrl;

        [ImportingConstructor]
        public PaymentProvidersConfigViewModel()
        {
            
        }

        public bool AllowCustomValue
        {
            get
            {
                return this.allowCustomValue;
            }
            set
            {
                // No annotation is declared on this property, so validation here only refreshes
                // its error state.
                this.SetPropertyAndValidate(ref this.allowCustomValue, value);
            }
        }

        public decimal MinimumAmount
        {
            get
            {
                return minimumAmount;
            }
            set
            {
                // The amount carries no range annotation, so any decimal value, including zero or
                // a negative one, is accepted.
                this.SetPropertyAndValidate(ref this.minimumAmount, value);
            }
        }

        [UrlNullEmptyValidation]
        public string PaymentSuccessUrl
        {
            set
            {
                this.SetPropertyAndValidate(ref this.paymentSuccessUrl, value);
            }
            get
            {
                return this.paymentSuccessUrl;
            }
        }

        [UrlNullEmptyValidation]
        public string PaymentCancelUrl
        {
            set
            {
                this.SetPropertyAndValidate(ref this.paymentCancelUrl, value);
            }
            get
            {
                return this.paymentCancelUrl;
            }
        }
    }
}
