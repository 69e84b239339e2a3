using System;

namespace EvvoLor.Utils
{
    /// <summary>
    /// The service's base address for an environment. The EVVOLOR_SERVICE_URL setting (an environment
    /// variable) points every environment at another service, such as the replacement on this machine.
    /// </summary>
    internal static class ServiceUrl
    {
        public const string Setting = "EVVOLOR_SERVICE_URL";

        public static string For(MelsanorEnvironment environment)
        {
            string url = Environment.GetEnvironmentVariable(Setting);
            if (string.IsNullOrEmpty(url))
                url = environment == MelsanorEnvironment.ExternalProductionEnvironment
                    ? "https://melsanor.example/melsanor/v20/"
                    : "https://melsanor.example/melsanor-test/v20/";
            return url.EndsWith("/") ? url : url + "/";
        }
    }
}
