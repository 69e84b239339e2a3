namespace Ixnotia.Locker.Models.Subscription
{
    /// <summary>
    /// Value names are sent as written, lowercase, so renaming them alters the code sent.
    /// </summary>
    public enum CancelSubscriptionEventCode
    {
        /// <summary>
        /// Description="Don't like service".
        /// </summary>
        didnotlike,

        /// <summary>
        /// Description="Do not use".
        /// </summary>
        donotuse,

        /// <summary>
        /// Description="Service is too slow".
        /// </summary>
        servicetooslow,

        /// <summary>
        /// Description="Service doesn't work".
        /// </summary>
        doesnotwork,

        /// <summary>
        /// Description="Other".
        /// </summary>
        other
    }
}
