using System;
using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Converters
{
    /// <summary>
    /// Reads the subscription texts of the service into their enums, ignoring case; missing or
    /// unknown text gives each enum's Unknown.
    /// </summary>
    public static class SubscriptionConverters
    {
        public static BillingInstrumentTypes ParseBillingInstrumentTypes(string value)
        {
            return Parse(value, BillingInstrumentTypes.Unknown);
        }

        public static SubscriptionStatusTypes ParseSubscriptionStatusType(string value)
        {
            return Parse(value, SubscriptionStatusTypes.Unknown);
        }

        public static SubscriptionDetails.ChangePlanTypes ParseChangePlanType(string value)
        {
            return Parse(value, SubscriptionDetails.ChangePlanTypes.Unknown);
        }

        private static TEnum Parse<TEnum>(string value, TEnum unknown) where TEnum : struct
        {
            TEnum result;
            if (string.IsNullOrEmpty(value) || !Enum.TryParse(value.Trim(), true, out result))
                return unknown;
            return result;
        }
    }
}
