/*
 * Holds the base URIs for each service family and maps an Endpoints value to one of them. The
 * constructor turns five host names into absolute URIs through GetHttpsUri, so each base is fixed
 * when an instance is created, apart from ContentEngineUriBase, which subclasses may reassign.
 * Subclasses supply the app IDs, client type and version, and the handling of client properties.
 */
using System;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api
{
    public abstract class ApiConfiguration :IApiConfiguration
    {
        protected const string MobileLockerHost = "content-host.example";
        protected const string MobileFulcrumHost = "identity-host.example";
        protected const string MobileTguardHost = "sms-host.example";
        protected const string ContentEngineHost = "engine-host.example";

        protected const string PropertiesApiHost = "content-host.example";

        public abstract string TGuardAppId { get; }

        public abstract string FulcrumExpectedAppId { get; }

        public abstract string ClientType { get; }
        public abstract string ClientVersion { get; }

        public abstract void UpdateFromClientProperties(ClientProperties clientProperties);

        protected ApiConfiguration()
        {
            MobileLockerUriBase = GetHttpsUri(MobileLockerHost);
            MobileFulcrumUriBase = GetHttpsUri(MobileFulcrumHost);
            MobileTGuardUriBase = GetHttpsUri(MobileTguardHost);
            PropertiesApiUriBase = GetHttpsUri(PropertiesApiHost);
            ContentEngineUriBase = GetHttpsUri(ContentEngineHost);
        }

        public Uri MobileLockerUriBase { get; private set; }
        public Uri MobileFulcrumUriBase { get; private set; }
        public Uri MobileTGuardUriBase { get; private set; }
        public Uri PropertiesApiUriBase { get; private set; }
        public Uri ContentEngineUriBase { get; protected set; }
        protected static Uri GetHttpsUri(string domain)
        {
            // The setting LOCKER_SERVER (e.g. http://127.0.0.1:5400/) stands for every locker host.
            var server = Environment.GetEnvironmentVariable("LOCKER_SERVER");
            if (!string.IsNullOrEmpty(server))
                return new Uri(server, UriKind.Absolute);
            return new Uri(string.Format("https://{0}", domain), UriKind.Absolute);
        }

        /// <summary>
        /// The four Fulcrum-family values resolve to the identity base, nine values including None
        /// and Default to the locker base, and four to the content engine base; a value outside the
        /// listed cases, such as an unlisted integer cast to Endpoints, throws
        /// NotImplementedException.
        /// </summary>
        public Uri GetUriBase(Endpoints endpoint)
        {
            switch (endpoint)
            {
                case Endpoints.Fulcrum:
                case Endpoints.idManager:
                case Endpoints.accountmanager:
                case Endpoints.LoginBridge:
                    return MobileFulcrumUriBase;
                case Endpoints.Content:
                case Endpoints.Registration:
                case Endpoints.subscriptionmanager:
                case Endpoints.cdash:
                case Endpoints.MediaSearch:
                case Endpoints.Default:
                case Endpoints.Other:
                case Endpoints.None:
                case Endpoints.ProperoApi:
                    return MobileLockerUriBase;
                case Endpoints.TGuard:
                    return MobileTGuardUriBase;
                case Endpoints.ContentEngine:
                case Endpoints.Data:
                case Endpoints.FormApi:
                case Endpoints.Download:
                    return ContentEngineUriBase;
                case Endpoints.PropertiesApi:
                    return PropertiesApiUriBase;

                default:
                    throw new NotImplementedException(string.Format("UriBase for {0} Service", endpoint));
            }
        }
    }
}
