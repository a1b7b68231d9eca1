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
        private bool isDeleted;
        private int displayOrder;
        private PaymentMethodOptionType options;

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

        public bool IsDeleted
        {
            get => isDeleted;
            private set => SetProperty(ref isDeleted, value);
        }

        public int DisplayOrder
        {
            get => displayOrder;
            private set => SetProperty(ref displayOrder, value);
        }

        public PaymentMethodOptionType Options
        {
            get => options;
            private set => SetProperty(ref options, value);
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
            IsDeleted = source.IsDeleted;
            DisplayOrder = source.DisplayOrder;
            Options = source.Options;
        }
    }
}
