/*
 * Rewrites navigation URIs that carry the media hub flag, then hands them to an optional wrapped
 * mapper. A relative page stored under the restore parameter wins. Otherwise the query is appended
 * to a configured default page. URIs without the flag pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Navigation;
using System.Globalization;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.MediaPlayer
{
    public class MediaHubIntegrationUriMapper : UriMapperBase
    {

        public const string FromMediaHubFlagParameterName = "FMHub";
        public const string RestoreApplicationPageUriParameterName = "AppPU";

        private readonly string defaultTargetUri;
        private readonly UriMapperBase uriMapper;
        /// <summary>
        /// Both arguments are optional. With neither a stored restore page nor a default target, a
        /// flagged URI is returned as is.
        /// </summary>
        public MediaHubIntegrationUriMapper(UriMapperBase uriMapper = null, string defaultTargetUri = null)
        {
            this.uriMapper = uriMapper;
            this.defaultTargetUri = defaultTargetUri;
        }


        public override Uri MapUri(Uri uri)
        {
            var parameters = uri.GetParameters();
            if (parameters.ContainsKey(FromMediaHubFlagParameterName))
            {
                var redirect = uri.GetParameters().GetValueOrDefault(RestoreApplicationPageUriParameterName);
                if (redirect.HasValue())
                {
                    uri = new Uri(redirect, UriKind.Relative);
                }
                else
                {
                    if (defaultTargetUri.HasValue())
                    {
                        var query = uri.OriginalString;
                        // Example: default "/Main.xaml" and "/x?FMHub=true&a=1" give
                        // "/Main.xaml?FMHub=true&a=1", so the flag stays in the query. If the
                        // original has no '?', IndexOf yields -1, and the whole string is
                        // appended.
                        var mappedUriString = string.Format(
                            CultureInfo.InvariantCulture,
                            defaultTargetUri.Contains('?') ? "{0}&{1}" : "{0}?{1}",
                            defaultTargetUri,
                            query.Substring(query.IndexOf('?') + 1)
                        );
                        uri = new Uri(mappedUriString, UriKind.Relative);
                    }
                }
            }

            if (uriMapper != null)
            {
                return uriMapper.MapUri(uri);
            }
            return uri;
        }
    }
}
