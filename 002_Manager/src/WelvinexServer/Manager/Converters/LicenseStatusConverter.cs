/*
 * Binding converter that reduces an ILicenseV2 to one status string. The checks run in priority
 * order, so the first condition that matches decides the text. Any value that is not an
 * ILicenseV2, including null, reads "Unknown".
 */
using System;
using System.Windows.Data;
using System.Globalization;
using ServerService;

namespace Manager.Converters
{
    public class LicenseStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ILicenseV2)
            {
                var license = (ILicenseV2)value;
                // Expired only when both the server and its trial have expired. An expired paid
                // licence that still has trial time falls to the later checks.
                if (license.IsServerExpired && license.IsServerTrialExpired)
                {
                    return "Expired";
                }
                else if (license.SubscriptionWarnings.HasFlag(SubscriptionWarnings.PaymentFailure))
                {
                    return "Payment Failure";
                }
                else if(license.HardwareIdStatus == SubscriptionHardwareIdStatus.Blocked)
                {
                    return "Blocked";
                }
                else if(license.HardwareIdStatus == SubscriptionHardwareIdStatus.Banned)
                {
                    return "Banned";
                }
                else if(license.SubscriptionWarnings.HasFlag(SubscriptionWarnings.CreditCardExpired) && !license.IsServerExpired && license.IsRecurring)
                {
                    return "Warning: Check credit card details.";
                }
                else
                {
                    return "OK";
                }
            }
            return "Unknown";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
