namespace Drive.ProtocolHandlers
{
    /// <summary>
    /// A launch by another app through the app's own URI scheme, which the phone delivers as
    /// /Protocol?encodedLaunchUri=scheme:?parameters; the parameters are those of the default start.
    /// </summary>
    public class App2AppProtocolHandler : DefaultProtocolHandler
    {
        private const string LaunchUriKey = "encodedLaunchUri=";

        public App2AppProtocolHandler(string uri)
            : base(uri.Substring(LaunchUriKey.Length), true)
        {
        }

        /// <summary>True for a launch URI after its /Protocol? prefix is taken away.</summary>
        public static bool Match(string uri)
        {
            return uri.StartsWith(LaunchUriKey);
        }
    }
}
