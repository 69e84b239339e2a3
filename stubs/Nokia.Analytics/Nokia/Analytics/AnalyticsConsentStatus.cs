// Replaces the usage-analytics SDK's AnalyticsConsentStatus: the user's consent to collection (the names the SDK's versions used).
namespace Nokia.Analytics
{
    public enum AnalyticsConsentStatus
    {
        NotAsked,
        ConsentUserAllowed,
        ConsentUserDenied,
        Granted,
        Accepted,
        Allow,
        AllowExtended,
        OptedIn,
        Opted_in,
        OptedOut
    }
}
