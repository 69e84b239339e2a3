/*
 * Gives ApiConfiguration the Windows Phone client identity and keeps ContentEngineUriBase in step
 * with the ContentEngineHost held in the ILockerSettings from ServiceLocator, which must be
 * registered before construction. The constructor starts from the stored host, and
 * UpdateFromClientProperties can replace it with the host read from client properties.
 */
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.WP8.Common
{
    public class Wp8ApiConfiguration : ApiConfiguration
    {
        public static string PlanAndBillingPostReturnUrl = "attlocker://postbilling/";

        public override string TGuardAppId { get { return "YOUR_TGUARD_APP_ID"; } }
        public override string FulcrumExpectedAppId { get { return "YOUR_FULCRUM_APP_ID"; } }
        public override string ClientType { get { return "WinPhone"; } }
        public override string ClientVersion { get { return Strings.WP8Version; } }

        public Wp8ApiConfiguration()
        {
            // A null or empty stored host is replaced with a default and written back before the
            // URI is built.
            if (string.IsNullOrEmpty(ServiceLocator.Get<ILockerSettings>().ContentEngineHost))
            {
                ServiceLocator.Get<ILockerSettings>().ContentEngineHost = "ucm.contentengine.example";
            }

            ContentEngineUriBase = GetHttpsUri(ServiceLocator.Get<ILockerSettings>().ContentEngineHost);
        }

        public override void UpdateFromClientProperties(ClientProperties clientProperties)
        {
            var contentEngineHost = clientProperties.GetContentEngineHost();

            // An empty or null host leaves the stored host and the URI unchanged.
            if (!string.IsNullOrEmpty(contentEngineHost))
            {
                ServiceLocator.Get<ILockerSettings>().ContentEngineHost = contentEngineHost;
                ContentEngineUriBase = GetHttpsUri(ServiceLocator.Get<ILockerSettings>().ContentEngineHost);
            }
        }
    }
}
