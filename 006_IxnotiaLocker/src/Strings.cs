namespace Ixnotia.Locker
{
    /// <summary>
    /// The client's fixed texts: its version, the user agent format and the labels the converters
    /// show. PortableStrings hands out one shared instance; the values are static.
    /// </summary>
    public class Strings
    {
        /// <summary>
        /// The client's version as shown and sent to the services.
        /// </summary>
        public static string WP8Version { get { return "1.4.0.0"; } }

        /// <summary>
        /// The same version as one integer, compared with the server's
        /// winphone_ClientIntegerVersionMinimum by the forced-upgrade check.
        /// </summary>
        public static string WP8ForcedUpdgradeSystemVersion { get { return "1400"; } }

        /// <summary>
        /// {0} and {1} the client version, {2} the OS version, {3} the maker, {4} the device.
        /// </summary>
        public static string AppUserAgent { get { return "Locker/{0} (WinPhone; {1}; {2}; {3}; {4})"; } }

        public static string Language { get { return "en-US"; } }

        public static string LanmevoForgotPasswordMobileUrl { get { return "https://identity-host.example/forgotpassword"; } }

        public static string LanmevoForgotAccessIdMobileUrl { get { return "https://identity-host.example/forgotaccessid"; } }

        public static string Yesterday { get { return "Yesterday"; } }

        public static string Bytes { get { return "bytes"; } }

        public static string KB { get { return "KB"; } }

        public static string MB { get { return "MB"; } }

        public static string GB { get { return "GB"; } }
    }
}
