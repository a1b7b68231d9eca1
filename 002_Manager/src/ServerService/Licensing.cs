using System;

namespace ServerService
{
    /// <summary>
    /// The server's subscription license.
    /// </summary>
    public interface ILicenseV2
    {
        bool IsServerExpired { get; }
        bool IsServerTrialExpired { get; }
        bool IsRecurring { get; }
        SubscriptionWarnings SubscriptionWarnings { get; }
        SubscriptionHardwareIdStatus HardwareIdStatus { get; }
    }

    /// <summary>
    /// The server's subscription license as the server sends it.
    /// </summary>
    [Serializable]
    public class LicenseV2 : ILicenseV2
    {
        public bool IsServerExpired { get; set; }
        public bool IsServerTrialExpired { get; set; }
        public bool IsRecurring { get; set; }
        public SubscriptionWarnings SubscriptionWarnings { get; set; }
        public SubscriptionHardwareIdStatus HardwareIdStatus { get; set; }
    }

    /// <summary>
    /// Warnings about a subscription.
    /// </summary>
    [Flags]
    public enum SubscriptionWarnings
    {
        None = 0,
        PaymentFailure = 1,
        CreditCardExpired = 2,
    }

    /// <summary>
    /// Status of the hardware id a subscription is bound to.
    /// </summary>
    public enum SubscriptionHardwareIdStatus
    {
        Valid,
        Blocked,
        Banned,
    }
}
