using SharedLib;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model of a payment method.
    /// </summary>
    public class PaymentMethodViewModel : PropertyChangedBase
    {
        public PaymentMethodViewModel(PaymentMethod source)
        {
            Id = source.Id;
            DisplayName = source.Name;
            IsEnabled = source.IsEnabled;
            IsManager = source.IsManager;
        }

        public int Id { get; }

        /// <summary>
        /// Gets the name shown for the payment method.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Gets a value indicating whether the payment method can be used.
        /// </summary>
        public bool IsEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether the Manager offers the payment method.
        /// </summary>
        public bool IsManager { get; }
    }
}
