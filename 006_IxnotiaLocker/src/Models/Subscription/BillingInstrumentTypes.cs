/*
 * Billing instrument kinds: Wireless, CreditCard, or Unknown for any other.
 */
namespace Ixnotia.Locker.Models.Subscription
{
    public enum BillingInstrumentTypes
    {
        Wireless,
        CreditCard,
        Unknown
    }
}
