/*
 * Downloads a YouTube Atom feed with a tracked WebClient and turns each entry into a FeedlinkItem.
 * Work finishes in the OpenReadCompleted handler. The handler parses the XML with LINQ to XML,
 * derives an id and an embed URL from the player link's v= part, and replaces a digit-led
 * thumbnail file name with a fixed one. The task completes with null on cancellation, on a
 * download error or on any parse failure. The client is released from the factory in every case,
 * after the task is completed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using CareUI.ContentProvider.Models;
using CareUI.ContentProvider.Providers.Interfaces;

namespace CareUI.ContentProvider.Providers
{
    public class YoutubeFeedlinksProvider : IYouTubeFeedlink
    {
        private IWebFactory _webFactory;

        public YoutubeFeedlinksProvider(IWebFactory webFactory)
        {
            _webFactory = webFactory;
        }

        public Task<List<FeedlinkItem>> GetFeedlinks(string youTubeFeedlink)
        {
            var client = _webFactory.GetWebClient();
            var tcs = new TaskCompletionSource<List<FeedlinkItem>>();
            // The handler is subscribed before OpenReadAsync starts, so completion cannot be
            // missed; e is the sender and o the event arguments.
            client.OpenReadCompleted += (e, o) =>
            {
                if (!o.Cancelled && o.Error == null)
                {
                    try
                    {
                        // o.Result is read only after the cancelled and error checks, because
                        // reading it in those cases throws.
                        var video = XDocument.Load(o.Result);
                        XNamespace ns = "http://www.w3.org/2005/Atom";
                        XNamespace media = "http://search.yahoo.com/mrss/";
                        // Elements are matched in the Atom and Media RSS namespaces. An entry with
                        // no group or player element, or with no thumbnail, throws: either a null
                        // reference or First on an empty sequence. The catch turns that into a
                        // null result for the whole feed. A missing title or description just
                        // gives null.
                        var q = from entry in video.Root.Elements(ns + "entry")
                                let grp = entry.Element(media + "group")
                                select new FeedlinkItem
                                {
                                    Title = (string)grp.Element(media + "title"),
                                    Description = (string)grp.Element(media + "description"),
                                    Link = (string)grp.Element(media + "player").Attribute("url"),
                                    ImageSource = grp.Elements(media + "thumbnail").Select(a => (string)a.Attribute("url")).First()
                                };


                        // The query is deferred, so its exceptions surface here, inside the try.
                        var fl = q.ToList();

                        foreach (var item in fl)
                        {
                            // Example: a link ending "watch?v=abc123&feature=x" splits into
                            // "…watch", "v=abc123" and "feature=x"; the middle part then splits on
                            // '=' to give the Id "abc123". Any part containing "v=" matches, and
                            // the last match wins.
                            String[] urlVariables = item.Link.Split(new char[] { '?', '&' });
                            String[] arrayWatch = null;
                            foreach (String tmpVar in urlVariables)
                            {
                                if (tmpVar.Contains("v="))
                                {
                                    arrayWatch = tmpVar.Split('=');
                                }
                            }
                            // When no part contains "v=", the item keeps a null Id and Url.
                            if (arrayWatch != null && arrayWatch.Length > 1)
                            {
                                item.Id = arrayWatch[1];
                                item.Url = new Uri("http://www.youtube.com/embed/" + arrayWatch[1], UriKind.RelativeOrAbsolute);
                            }

                            String replaceString;
                            if (GetThumbnailPartToReplace(item.ImageSource, out replaceString))
                            {
                                // Replace swaps every occurrence of the matched segment in the
                                // URL, not only the last path segment.
                                item.ImageSource = item.ImageSource.Replace(replaceString, "mqdefault.jpg");
                            }
                        }

                        tcs.SetResult(fl);
                    }
                    catch (Exception)
                    {
                        tcs.SetResult(null);
                    }
                }
                else
                    tcs.SetResult(null);

                _webFactory.ReleaseReference(client);
            };

            client.OpenReadAsync(new Uri(youTubeFeedlink));

            return tcs.Task;
        }

        /// <summary>
        /// Returns true only when the last '/'-separated segment ends in ".jpg" and starts with a
        /// digit: ".../vi/abc/0.jpg" yields "0.jpg". "hqdefault.jpg", or an empty last segment,
        /// gives false with an empty out value.
        /// </summary>
        private bool GetThumbnailPartToReplace(String imageSource, out String stringToReplace)
        {
            stringToReplace = "";
            String[] paths = imageSource.Split(new char[] { '/' });
            if (paths.Length > 0)
            {
                String lastPath = paths[paths.Length - 1];
                if (lastPath.EndsWith(".jpg") && Char.IsDigit(lastPath[0]))
                {
                    stringToReplace = lastPath;
                    return true;
                }
            }
            return false;
        }
    }
}
