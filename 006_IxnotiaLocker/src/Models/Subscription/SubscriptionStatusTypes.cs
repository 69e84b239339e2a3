/*
 * Subscription status values; Unknown is zero, so it is the default.
 */
namespace Ixnotia.Locker.Models.Subscription
{
    public enum SubscriptionStatusTypes
    {
        Unknown,
        Active,
        Suspended
    }
}
