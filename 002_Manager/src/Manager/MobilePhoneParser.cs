/*
 * Checks a phone string by its last ten characters, returning them as the parsed number only when
 * all of them are digits.
 */
using System.Linq;

namespace Manager
{
    internal static class MobilePhoneParser
    {
        const int MOBILE_PHONE_LENGTH = 10;

        public static bool IsValidMobilePhoneWithParse(string mobilePhone, out string parsedMobile)
        {
            parsedMobile = null;
            if (mobilePhone == null)
                return false;

            if (mobilePhone.Length < MOBILE_PHONE_LENGTH)
                return false;

            // Example: "00-0123456789" has length 13, so the start is 3 and "0123456789" is
            // returned; any prefix is dropped.
            var startIndex = mobilePhone.Length - MOBILE_PHONE_LENGTH;
            var parsed = mobilePhone.Substring(startIndex, MOBILE_PHONE_LENGTH);

            if (!parsed.All(char.IsDigit))
                return false;

            parsedMobile = parsed;
            return true;
        }
    }
}
