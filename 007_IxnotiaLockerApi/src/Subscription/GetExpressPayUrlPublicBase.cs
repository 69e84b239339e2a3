using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    ///<summary>
    /// Base for getting the public express pay url
    ///</summary>
    public class GetExpressPayUrlPublicBase : GetExpressPayUrlBase
    {
        /// <summary>
        /// The hash is sent in as a query parameter
        /// </summary>
        public string Hash { get; set; }
        
        /// <summary>
        /// Includes the hash in addition to the user agent.
        /// </summary>
        protected override void DecorateQueryString(SimpleQueryString qs)
        {
            // The hash is added even when it is null. Pass a value obtained from
            // GetExpressPayHash.
            qs["hash"] = Hash;
            qs["userAgent"] = UserAgent.ToString();
        }
    }
}
