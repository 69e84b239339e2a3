using System;
using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    ///<summary>
    /// Base for getting the express pay url
    ///</summary>
    public class GetExpressPayUrlBase : GetOperation<ExpressPayUrl>
    {
        /// <summary>
        /// User Agent determines layout
        /// </summary>
        public UserAgentType UserAgent { get; set; }
        /// <summary>
        /// Constructor for GetExpressPayUrlBase.
        /// </summary>
        public GetExpressPayUrlBase() : base(Endpoints.subscriptionmanager)
        {
            // MOBILE is the default layout until a caller sets another user agent.
            UserAgent = UserAgentType.MOBILE;
        }

        /// <summary>
        /// Must be overridden by derived classes to return their endpoint path.
        /// </summary>
        /// <returns></returns>
        protected override string OperationPath
        {
            // This base type cannot be executed on its own. Derived types supply the path, and a
            // missing override fails at request time.
            get { throw new NotImplementedException(string.Format("{0} must override OperationPath", GetType())); }
        }

        /// <summary>
        /// See <see cref="Operation.GetUriQuery" />
        /// </summary>
        protected override string GetUriQuery()
        {
            var qs = new SimpleQueryString(false);
            DecorateQueryString(qs);
            return qs.ToString();
        }

        /// <summary>
        /// Creates a simple query string incremented by the Public Properties of this class.
        /// </summary>
        /// <param name="qs">The Query String</param>
        protected virtual void DecorateQueryString(SimpleQueryString qs)
        {
            // The enum name is sent as written, without lowercasing.
            qs["userAgent"] = UserAgent.ToString();
        }
    }
}
