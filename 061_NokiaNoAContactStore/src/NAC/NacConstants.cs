namespace Nokia.NoA.ContactStore.NAC
{
    /// <summary>
    /// Class which contains NA Constants.
    /// </summary>
    internal class NacConstants
    {
        /// <summary>
        /// Client key used to register with the analytics service.
        /// </summary>
        internal const string ClientKey = "YOUR_ANALYTICS_CLIENT_KEY";

        /// <summary>
        /// Client name used to register with the analytics service.
        /// </summary>
        internal const string ClientName = "Example Settings Client";

        /// <summary>
        /// Screen name used when no screen is set.
        /// </summary>
        internal const string TemporaryScreenName = "NS";

        /// <summary>
        /// Screen name of the splash screen.
        /// </summary>
        internal const string SplashScreen = "SS";

        /// <summary>
        /// This function is used to get the type of event want to be logged.
        /// </summary>
        /// <param name="eventIdentifier">event identifier.</param>
        /// <returns>The event type to log.</returns>
        internal static NacEnablerUtility.EventType GetEventTypeToLog(string eventIdentifier)
        {
            // Every identifier except "int_exception" is logged as domain activity, including
            // unknown ones.
            NacEnablerUtility.EventType eventType = NacEnablerUtility.EventType.LogDomainActivity;

            switch (eventIdentifier)
            {
                // Must match the identifier SendSystemErrorNacEvent logs, or crashes would be
                // recorded as ordinary activity.
                case "int_exception":
                    eventType = NacEnablerUtility.EventType.LogError;
                    break;

                default:
                    eventType = NacEnablerUtility.EventType.LogDomainActivity;
                    break;
            }

            return eventType;
        }
    }
}
