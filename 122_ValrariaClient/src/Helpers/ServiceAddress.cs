using System;

namespace Valraria.Client.Helpers
{
    /// <summary>
    /// The service's addresses: the setting VALRARIA_SERVER (e.g. http://127.0.0.1:5420/), when
    /// set, stands for the service host in every address, http or https.
    /// </summary>
    public static class ServiceAddress
    {
        public const string ServiceHost = "valraria.com";

        public static string Map(string address)
        {
            var server = Environment.GetEnvironmentVariable("VALRARIA_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                return address;
            }

            var uri = new Uri(address);
            if (!string.Equals(uri.Host, ServiceHost, StringComparison.OrdinalIgnoreCase))
            {
                return address;
            }
            return server.TrimEnd('/') + uri.PathAndQuery;
        }
    }
}
