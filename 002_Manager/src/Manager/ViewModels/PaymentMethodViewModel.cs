using SharedLib;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model of a payment method.
    /// </summary>
    public class PaymentMethodViewModel : PropertyChangedBase
    {
        private int id;
        private string displayName;
        private bool isEnabled;
        private bool isManager;

        public PaymentMethodViewModel(PaymentMethod source)
        {
            FromSource(source);
        }

        public int Id
        {
            get => id;
            private set => SetProperty(ref id, value);
        }

        /// <summary>
        /// Gets the name shown for the payment method.
        /// </summary>
        public string DisplayName
        {
            get => displayName;
            private set => SetProperty(ref displayName, value);
        }

        /// <summary>
        /// Gets a value indicating whether the payment method can be used.
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            private set => SetProperty(ref isEnabled, value);
        }

        /// <summary>
        /// Gets a value indicating whether the Manager offers the payment method.
        /// </summary>
        public bool IsManager
        {
            get => isManager;
            private set => SetProperty(ref isManager, value);
        }

        /// <summary>
        /// Takes the values of the changed payment method.
        /// </summary>
        public void FromSource(PaymentMethod source)
        {
            Id = source.Id;
            DisplayName = source.Name;
            IsEnabled = source.IsEnabled;
            IsManager = source.IsManager;
        }
    }
}
