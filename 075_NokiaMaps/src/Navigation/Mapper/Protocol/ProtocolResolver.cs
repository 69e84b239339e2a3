/*
 * Turns an app-launch protocol URI into an in-app page URI. ProcessUri reads the wrapped launch
 * URI from the encodedLaunchUri query value and sends ms- schemes to a separate processor.
 * Otherwise it picks the versioned processor whose Version equals the launch URI's host. Anything
 * no processor turns into a page falls back to the map page, flagged unsupported when the host
 * names a version newer than the built-in one.
 */
namespace Nokia.Maps.Navigation.Mapper.Protocol
{
    using System;
    using Nokia.Maps.OneWorld;
    using Nokia.Maps.Services;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Microsoft.Phone.Tasks;
    using System.Windows;
    using Nokia.Maps.i18n;

    /// <summary>
    /// Class to handle protocol uri
    /// </summary>
    class ProtocolResolver
    {
        /// <summary>
        /// Holds one processor per supported version. The versions must be distinct, because lookup
        /// uses SingleOrDefault, which throws when two entries match.
        /// </summary>
        private readonly List<ProtocolProcessorBase> processors;
        /// <summary>
        /// This is the highest version understood. Only hosts that parse above this value mark the
        /// fallback as unsupported.
        /// </summary>
        private const double CurrentProtocolVersion = 2.2;
        public ProtocolResolver()
        {
            this.processors = new List<ProtocolProcessorBase>()
            {
                new V10ProtocolProcessor(),
                new V20ProtocolProcessor(),
                new V21ProtocolProcessor(),
                new V22ProtocolProcessor()
            };
        }

        /// <summary>
        /// Shows a localized OK/Cancel prompt and, only when OK is chosen, opens the marketplace
        /// detail task.
        /// </summary>
        public static void ShowUnsupportedVersionMessage()
        {
            // If Not supported version Prompt to download latest version
            MessageBoxResult result = MessageBox.Show(LocalizedResourceStrings.APPTOAPP_ERROR_NOTSUPPORTED_MESSAGE,
               LocalizedResourceStrings.COMMUNICATION_GENERAL_ERROR_CAPTION, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.Show();
            }
        }

        /// <summary>
        /// Handles protocol uri and returns a MidletPageUri to redirect to the correct page in the lolcore
        /// </summary>
        /// <param name="protocolUri"></param>
        /// <returns></returns>
        public Uri ProcessUri(Uri protocolUri)
        {
            // Only URIs whose original string begins with /Protocol, in any case, are rewritten.
            // Everything else, including null, is returned unchanged.
            if (protocolUri != null && protocolUri.OriginalString.StartsWith("/Protocol", StringComparison.InvariantCultureIgnoreCase))
            {
                var outputQuery = new Dictionary<string, string>();
                var queryParams = protocolUri.ParseQueryString();

                // A missing or relative launch URI skips all processing and yields the plain /Map
                // page.
                if (Uri.IsWellFormedUriString(queryParams["encodedLaunchUri"], UriKind.Absolute))
                {
                    Uri uri = new Uri(queryParams["encodedLaunchUri"], UriKind.Absolute);
                    if (uri.Scheme.StartsWith("ms-", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return new MsProtocolProcessor().Handle(uri);
                    }

                    // Example: a launch URI whose host is v2.0 selects the 2.0 processor. The
                    // match ignores case.
                    ProtocolProcessorBase processor = this.processors.SingleOrDefault(x => x.Version.Equals(uri.Host, StringComparison.InvariantCultureIgnoreCase));
                    if (processor != null)
                    {
                        // An exception or a null result from the processor falls through to the
                        // plain /Map page instead of reaching the caller.
                        try
                        {
                            Uri result = processor.Handle(uri);
                            if (result != null)
                            {
                                return result;
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        string version = uri.Host;
                        if (!String.IsNullOrEmpty(version))
                        {
                            // Example: host v3.0 becomes 3.0, parses with the invariant culture,
                            // exceeds 2.2 and adds unsupported=true. Host v1.5 parses but adds
                            // nothing, and a non-numeric host is ignored.
                            if (version.StartsWith("v", StringComparison.OrdinalIgnoreCase))
                            {
                                version = version.Substring(1);
                            }
                            double protocolVersion;
                            if (double.TryParse(version, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out protocolVersion))
                            {
                                if (protocolVersion > CurrentProtocolVersion)
                                {
                                    outputQuery.Add("unsupported", "true");
                                }
                            }
                        }
                    }
                }


                return (new Uri("/Map", UriKind.Relative)).FormatQueryString(outputQuery);
            }

            return protocolUri;
        }
    }
}
