/*
 * Fetches client properties from the Other endpoint with authorization switched off.
 */
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api
{
    public class PropertiesApi : GetOperation<ClientProperties>
    {

        public PropertiesApi(ISession session = null) : base(Endpoints.Other, session)
        {
            RequiresAuthorization = false;
        }

        protected override string OperationPath
        {
            get { return "/app/properties"; }
        }

        /// <summary>
        /// Sends fixed version, agent and environment values. The user agent is read from
        /// ILockerSettings through the service locator each time the query is built.
        /// </summary>
        protected override string GetUriQuery()
        {
            var qs = new SimpleQueryString();
            qs.Add("version", "1");
            qs.Add("userAgent", "WINPHONE");
            qs.Add("envName", "PROD");
            qs.Add("locker-user-agent", Ixnotia.Locker.ServiceLocator.Get<ILockerSettings>().UserAgent);
            return qs.ToString();
        }
    }
}
