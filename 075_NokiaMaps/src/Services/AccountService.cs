/*
 * Creates one shared AccountProvider when the application service starts. It reads the consumer
 * key, consumer secret and service name from the application's resources and picks the server from
 * the service name. StopService closes that provider, so it relies on StartService having run
 * first.
 */
namespace Nokia.Maps.Services
{
    using System.Collections.Generic;
    using System.Windows;

    using Nokia.Noa.Sdk;
    using Nokia.Noa.Sdk.Interface;

    public class AccountService : IApplicationService
    {
        /// <summary>
        /// Set only by StartService and read by other code through this static property; it stays
        /// null until the service starts.
        /// </summary>
        public static AccountProvider Current { get; private set; }

        public void StartService(ApplicationServiceContext context)
        {
            ServerUrl serverUrl;
            var consumerKey = (string)App.Current.Resources["AccountConsumerKey"];
            var consumerSecret = (string)App.Current.Resources["AccountConsumerSecret"];
            var serviceName = (string)App.Current.Resources["AccountServiceName"];
            var authParams = new Dictionary<string, string>
            {
                {"TOKENTYPE", "OAUTH2.0"}
            };

            // "WP8Maps" selects Production and "MapsWP7ClientIT" selects Integration; any other
            // name, including null, falls through to Qa.
            switch (serviceName)
            {
                case "WP8Maps":
                    serverUrl = ServerUrl.Production;
                    break;
                case "MapsWP7ClientIT":
                    serverUrl = ServerUrl.Integration;
                    break;
                default:
                    serverUrl = ServerUrl.Qa;
                    break;
            }

            Current = new AccountProvider(serverUrl, consumerKey, consumerSecret, serviceName, authParams);
        }

        public void StopService()
        {
            Current.Close();
        }
    }
}
