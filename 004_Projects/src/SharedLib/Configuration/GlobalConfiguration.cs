using System;
using System.Collections.Generic;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Settings shared by the whole system.
    /// </summary>
    [Serializable]
    public class GlobalConfiguration
    {
        public GlobalSubscriptionConfig Subscription { get; set; }

        public FinancialConfig Financial { get; set; }

        public GlobalNetworkCfg Network { get; set; }

        public WaitingLineConfig WaitingLine { get; set; }

        public ReservationConfig Reservation { get; set; }

        public PaymentProvidersConfig PaymentProviders { get; set; }
    }

    /// <summary>
    /// The account of the system's subscription.
    /// </summary>
    [Serializable]
    public class GlobalSubscriptionConfig
    {
        public string SubscriptionUsername { get; set; }

        public string SubscriptionPassword { get; set; }
    }

    /// <summary>
    /// Network settings shared by the whole system.
    /// </summary>
    [Serializable]
    public class GlobalNetworkCfg
    {
    }

    /// <summary>
    /// Taxes and fiscal printing.
    /// </summary>
    [Serializable]
    public class FinancialConfig
    {
        public decimal TimeSaleVAT { get; set; }

        public string BusinessVatId { get; set; }

        public GlobalTaxSystems GlobalTaxSystem { get; set; }

        public int ProductsTaxSystemType { get; set; }

        public int ServicesTaxSystemType { get; set; }

        public bool TreatDepositsAsService { get; set; }

        public string DepositServiceName { get; set; }

        public bool EnableFiscalPrinter { get; set; }
    }

    /// <summary>
    /// The waiting line for hosts.
    /// </summary>
    [Serializable]
    public class WaitingLineConfig
    {
        public bool EnableLogoutGreacePeriod { get; set; }

        public int LogoutGracePeriod { get; set; }

        public bool RemoveFromAllOnLogin { get; set; }

        public int NextInLineTime { get; set; }

        public int RemoveTime { get; set; }
    }

    /// <summary>
    /// Blocking of reserved hosts before a reservation and unblocking after its start, times in minutes.
    /// </summary>
    [Serializable]
    public class ReservationConfig
    {
        public bool EnableLoginBlock { get; set; }

        public int LoginBlockTime { get; set; }

        public bool EnableLoginUnblock { get; set; }

        public int LoginUnblockTime { get; set; }

        /// <summary>
        /// Sets the default values: blocking and unblocking off, a quarter of an hour each.
        /// </summary>
        public void SetDefaults()
        {
            EnableLoginBlock = false;
            LoginBlockTime = 15;
            EnableLoginUnblock = false;
            LoginUnblockTime = 15;
        }
    }

    /// <summary>
    /// Online payments of deposits.
    /// </summary>
    [Serializable]
    public class PaymentProvidersConfig
    {
        public bool AllowCustomValue { get; set; }

        public decimal MinimumAmount { get; set; }

        public string PaymentSuccessUrl { get; set; }

        public string PaymentCancelUrl { get; set; }

        /// <summary>
        /// Gets or sets the amounts offered for payment.
        /// </summary>
        public List<decimal> Presets { get; set; }

        /// <summary>
        /// Sets the default values: any amount allowed, no presets.
        /// </summary>
        public void SetDefaults()
        {
            AllowCustomValue = true;
            MinimumAmount = 0;
            Presets = new List<decimal>();
        }
    }
}
