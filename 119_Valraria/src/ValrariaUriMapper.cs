/*
 * Rewrites relative navigation URIs before a page loads. MapUri tests the path in a fixed order
 * (protocol launch, channel link, my-videos link, then any path containing IsFromMusicVideoHub),
 * and the first match builds a page URI from parts of the incoming path. For the music hub case,
 * GetVideoIdFromQuerystring pulls out video_id and a VideoSelectedArgs message is broadcast before
 * the player page is returned. Absolute URIs and unmatched paths come back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using velneNex.Umbrella.Extensions;
using Valraria.InfraStructure.Utilities;
using Valraria.ViewModel;

namespace Valraria
{
    internal class ValrariaUriMapper : UriMapperBase
    {
        public override Uri MapUri(Uri uri)
        {
            if (!uri.IsAbsoluteUri)
            {
                string path = uri.ToString();

                // Protocol launches arrive as "/Protocol?encodedLaunchUri=..."; only the valraria
                // scheme with host "v" is mapped, anything else falls through.
                if (path.StartsWith("/Protocol?", StringComparison.OrdinalIgnoreCase))
                {
                    IDictionary<string, string> query = ApplicationFramework.Extensions.StringExtensions.ParseQueryString(path);
                    string launchUri;
                    if (query.TryGetValue("encodedLaunchUri", out launchUri))
                    {
                        Uri protocolUri = new Uri(launchUri);
                        if (protocolUri.IsAbsoluteUri
                            && protocolUri.Scheme == "valraria"
                            && protocolUri.Host == "v"
                            && protocolUri.PathAndQuery.StartsWith("/", StringComparison.Ordinal))
                        {
                            return new Uri("/MainPage.xaml?v=" + protocolUri.PathAndQuery.Substring(1), UriKind.Relative);
                        }
                    }
                }
                else if (path.StartsWith("/Channel", StringComparison.OrdinalIgnoreCase))
                {
                    // For "/Channel/foo" the last segment "foo" becomes the c parameter.
                    string channel = path.Split('/').Last();
                    return new Uri("/View/Channel/ChannelDetailsView.xaml?c=" + channel, UriKind.Relative);
                }
                else if (path.StartsWith("/MyVideos", StringComparison.OrdinalIgnoreCase))
                {
                    // For "/MyVideos/bob" the last segment "bob" becomes the user parameter.
                    string user = path.Split('/').Last();
                    return new Uri("/View/Video/MyVideosView.xaml?panItem=videos&p=MYVIDEOS&user=" + user, UriKind.Relative);
                }
                else if (path.Contains("IsFromMusicVideoHub"))
                {
                    // A missing or empty video_id leaves the original URI unmapped.
                    string videoId = GetVideoIdFromQuerystring(path);
                    if (velneNex.Umbrella.Extensions.StringExtensions.IsNullOrEmpty(videoId))
                    {
                        return uri;
                    }

                    // The id reaches listeners only through this message, since the returned
                    // player URI carries no query.
                    Messenger.Default.Send<VideoSelectedArgs>(new VideoSelectedArgs(videoId, ViewHandler.Views.VideoPlayerView, null, null, false));
                    return new Uri("/View/Video/VideoPlayerView.xaml", UriKind.Relative);
                }
            }

            return uri;
        }

        private static string GetVideoIdFromQuerystring(string path)
        {
            // With no '?', IndexOf returns -1, so the whole path is parsed as the query string.
            string queryString = path.Substring(path.IndexOf('?') + 1);
            string[] parameters = queryString.Split('&');

            IEnumerable<KeyValuePair<string, string>> pairs = parameters.Select(param =>
            {
                string[] parts = param.Split('=');
                string key = parts[0];
                // A parameter without '=' gets an empty value, and text after a second '=' is
                // dropped, so "a=b=c" gives key a, value b.
                string value = parts.Length > 1 ? parts[1] : "";
                return new KeyValuePair<string, string>(key, value);
            });

            // Only the first pair whose key is exactly video_id (case-sensitive) is used, and its
            // value is not URL-decoded.
            return pairs
                .FirstOrDefault(keyValuePair => keyValuePair.Key == "video_id")
                .SelectOrDefault(keyValue => keyValue.Value);
        }
    }
}
