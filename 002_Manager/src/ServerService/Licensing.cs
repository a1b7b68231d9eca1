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
