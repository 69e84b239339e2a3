/*
 * Resolves a station URL into a queue of IcecastAudioItem entries. For a direct stream, Refresh
 * enqueues one item at once. Otherwise Refresh downloads the URL as a playlist, and parsePlaylist
 * recognises PLS, reference, ASX or plain line-per-URL text and passes each URL to playOrParse.
 * playOrParse enqueues mms or .asf URLs directly and probes the others over HTTP, where the
 * content type decides in parsePlaylistHelper whether the body is another playlist or the stream
 * itself. Resolution sets State to START and raises PlayListRefreshCompleteEvent, while a shared
 * 10 second dispatcher timer turns a resolution that never finishes into ERROR.
 */
namespace Media.Playlist
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Net;
    using System.Windows.Threading;

    public class IcecastPlaylist : Playlist
    {
        /// <summary>
        /// Pending probe requests. All of them are aborted and the list is cleared as soon as any
        /// probe gets a response or an item is enqueued directly, so the first URL to resolve wins.
        /// </summary>
        public Collection<HttpWebRequest> mActiveConnections = new Collection<HttpWebRequest>();
        /// <summary>
        /// True means the URI is the stream itself, and Refresh skips downloading it.
        /// </summary>
        private bool bUrlIsStream;
        private string mMetaDataUri;
        private string mName;
        private Platform.MiroviaWebClient mPlaylistWebClient;
        private string mPlaylistUri; 
        /// <summary>
        /// Static, so one timer is shared by every instance. It is created on the UI dispatcher,
        /// and only the most recently attached Tick handler stays subscribed.
        /// </summary>
        public static DispatcherTimer mUrlTimeoutTimer;
        /// <summary>
        /// Shared scratch array holding the line separator; it is reset on each parse.
        /// </summary>
        private static string[] splitString;
        /// <summary>
        /// The handler currently attached to the shared timer, kept so it can be removed before
        /// another playlist attaches its own.
        /// </summary>
        private static EventHandler mUrlTimeoutHandler;

        /// <summary>
        /// Builds a playlist whose Refresh treats the URI as the stream itself.
        /// </summary>
        public static IcecastPlaylist createPlaylistFromStreamURL(string title, string newStreamUriString, string MetaDataUrl, string ContentType)
        {
            return new IcecastPlaylist(title, newStreamUriString, MetaDataUrl, ContentType, true);
        }

        /// <summary>
        /// Cancels only the playlist download; pending probe requests and the timeout timer are
        /// left as they are.
        /// </summary>
        public override void Desist()
        {
            if (this.mPlaylistWebClient != null)
            {
                this.mPlaylistWebClient.CancelAsync();
            }
        }

        public IcecastPlaylist(string title, string newUriString, string MetaDataUrl, string ContentType, bool bUrlIsStream = false)
        {
            this.mPlaylistUri = newUriString;
            base.IsRefreshable = true;
            this.mName = title;
            this.mMetaDataUri = MetaDataUrl;
            base.ContentType = ContentType;
            this.bUrlIsStream = bUrlIsStream;
        }

        public override void Refresh()
        {
            if (this.bUrlIsStream)
            {
                // A direct stream needs no download, so the playlist is marked not refreshable and
                // completes at once with a single item.
                base.IsRefreshable = false;
                base.IsRefreshing = false;
                this.mItems = new Queue<AudioItem>();
                IcecastAudioItem item = new IcecastAudioItem(this.mPlaylistUri, this.mName, this.mMetaDataUri, base.ContentType);
                this.mItems.Enqueue(item);
                this.ThrowPlayListRefreshCompleteEvent();
            }
            else
            {
                base.IsRefreshing = true;
                // An earlier client is cancelled if busy and then disposed. Its cancelled
                // completion reaches the handler with Cancelled set and is ignored there.
                if (this.mPlaylistWebClient != null)
                {
                    if (this.mPlaylistWebClient.IsBusy)
                    {
                        this.mPlaylistWebClient.CancelAsync();
                    }
                    this.mPlaylistWebClient.Dispose();
                    this.mPlaylistWebClient = null;
                }
                if (this.mPlaylistWebClient == null)
                {
                    this.mPlaylistWebClient = Platform.Platform.getWebClient();
                }
                this.mPlaylistWebClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(this.mPlaylistWebClient_DownloadStringCompleted);
                this.mPlaylistWebClient.DownloadStringAsync(new Uri(this.mPlaylistUri));
            }
        }

        private void mPlaylistWebClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                // A download cancelled by Desist or by a new Refresh leaves State and IsRefreshing
                // untouched.
                return;
            }
            if (e.Error != null)
            {
                base.IsRefreshing = false;
                base.State = PlaylistState.ERROR;
                return;
            }
            if (e.Result != null)
            {
                string playlistString = e.Result;
                base.IsRefreshing = false;
                base.IsRefreshable = false;
                // Timer work runs on the UI dispatcher. The timer is created once with a 10 second
                // interval, the previous playlist's Tick handler is removed and this instance's is
                // added, and Stop followed by Start restarts the countdown.
                Platform.Platform.RootFrame.Dispatcher.BeginInvoke(delegate
                {
                    if (mUrlTimeoutTimer == null)
                    {
                        mUrlTimeoutTimer = new DispatcherTimer();
                        Logger.Log.Logger.Log("[IcecastPlaylist]\t\tTIMEOUTTIMER STARTING.\t\t[IcecastPlaylist]\t\tTIMEOUTTIMER STARTING.\t\t[IcecastPlaylist]\t\tTIMEOUTTIMER STARTING.");
                        mUrlTimeoutTimer.Interval = new TimeSpan(0, 0, 10);
                    }
                    if (mUrlTimeoutHandler != null)
                    {
                        mUrlTimeoutTimer.Tick -= mUrlTimeoutHandler;
                    }
                    mUrlTimeoutHandler = new EventHandler(this.UrlTimeoutTimer_Tick);
                    mUrlTimeoutTimer.Tick += mUrlTimeoutHandler;

                    mUrlTimeoutTimer.Stop();
                    mUrlTimeoutTimer.Start();
                });

                // Set before parsing, so items resolved synchronously (mms or asf) can move the
                // state to START.
                base.State = PlaylistState.STOPPED;
                this.parsePlaylist(playlistString);
            }
        }

        /// <summary>
        /// Stops the shared timeout timer on the UI dispatcher, then invokes the completion
        /// delegate on the calling thread. For probe responses, that is the thread running the
        /// async callback.
        /// </summary>
        private void ThrowPlayListRefreshCompleteEvent()
        {
            Platform.Platform.RootFrame.Dispatcher.BeginInvoke(delegate
            {
                if (mUrlTimeoutTimer != null)
                {
                    mUrlTimeoutTimer.Stop();
                }
            });

            if (this.PlayListRefreshCompleteEvent != null)
            {
                this.PlayListRefreshCompleteEvent();
            }
        }

        private void parsePlaylist(string playlistString)
        {
            if (playlistString != null)
            {
                // Splits on CRLF first. A single resulting entry means the text may use bare LF,
                // so it is split again on "\n"; empty entries are dropped either way.
                splitString = new string[1];
                splitString[0] = "\r\n";
                string[] list = playlistString.Split(splitString, StringSplitOptions.RemoveEmptyEntries);
                if (list.Length == 1)
                {
                    splitString[0] = "\n";
                    list = playlistString.Split(splitString, StringSplitOptions.RemoveEmptyEntries);
                }
                // A new queue replaces the old one, so each parse starts empty; a nested playlist
                // fetched through parsePlaylistHelper replaces it again.
                this.mItems = new Queue<AudioItem>();
                // PLS format: every line beginning with "file" in any case contributes the text
                // after its first '=', so "File1=X" yields X.
                if (playlistString.Trim().StartsWith("[playlist]", StringComparison.OrdinalIgnoreCase))
                {
                    for (int index = 0; index < list.Length; index++)
                    {
                        if (list[index] != null)
                        {
                            if (!list[index].StartsWith("file", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            int startIndex = list[index].IndexOf('=') + 1;
                            if (startIndex > -1)
                            {
                                string url = list[index].Substring(startIndex);
                                this.playOrParse(url, false);
                            }
                            continue;
                        }
                    }
                }
                else if (playlistString.Trim().StartsWith("[Reference]", StringComparison.OrdinalIgnoreCase))
                {
                    // Reference format: lines beginning with "ref" contribute the text after their
                    // first '='.
                    for (int j = 0; j < list.Length; j++)
                    {
                        if (list[j] != null)
                        {
                            if (!list[j].StartsWith("ref", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            int startIndex = list[j].IndexOf('=') + 1;
                            if (startIndex > -1)
                            {
                                string url = list[j].Substring(startIndex);
                                this.playOrParse(url, false);
                            }
                            continue;
                        }
                    }
                }
                else if (playlistString.Trim().StartsWith("<asx", StringComparison.OrdinalIgnoreCase))
                {
                    // ASX format: on an "<entry" or "<ref" line, the URL starts at the first
                    // "http", or failing that "mms", and runs up to the next double quote. These
                    // URLs are always forced to a media-element item.
                    for (int m = 0; m < list.Length; m++)
                    {
                        if (list[m].Trim().StartsWith("<entry", StringComparison.OrdinalIgnoreCase) || list[m].Trim().StartsWith("<ref", StringComparison.OrdinalIgnoreCase))
                        {
                            int urlStart = list[m].IndexOf("http", StringComparison.OrdinalIgnoreCase);
                            if (urlStart == -1)
                            {
                                urlStart = list[m].IndexOf("mms", StringComparison.OrdinalIgnoreCase);
                            }
                            if (urlStart > -1)
                            {
                                int urlEnd = list[m].IndexOf("\"", urlStart);
                                if (urlEnd > -1)
                                {
                                    string url = list[m].Substring(urlStart, urlEnd - urlStart);
                                    this.playOrParse(url, true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any other text is treated as one URL per line, skipping empty lines and
                    // lines starting with '#'.
                    for (int k = 0; k < list.Length; k++)
                    {
                        if ((list[k] != null) && (list[k] != "") && (list[k].Substring(0, 1) != "#"))
                        {
                            string url = list[k].Trim();
                            this.playOrParse(url, false);
                        }
                    }
                }
            }
        }

        public override void parsePlaylistXML(System.Xml.Linq.XElement x)
        {
            // Icecast playlists are never built from XML.
            throw new NotSupportedException();
        }

        private void parsePlaylistHelper(IAsyncResult result)
        {
            RequestAndQueue asyncState = (RequestAndQueue)result.AsyncState;
            // An .mp3 URL on this one host path is marked ERROR without the response being read.
            if ((asyncState.request.RequestUri.AbsoluteUri.Contains(".mp3") && asyncState.request.RequestUri.AbsoluteUri.Contains("stream.radiotime.com/audio")))
            {
                base.State = PlaylistState.ERROR;
            }
            else
            {
                HttpWebResponse response = null;
                try
                {
                    response = (HttpWebResponse)asyncState.request.EndGetResponse(result);
                }
                catch (WebException)
                {
                    // A failed probe is ignored, leaving another probe or the timeout timer to
                    // decide the outcome.
                    return;
                }
                catch (ArgumentException)
                {
                    base.State = PlaylistState.ERROR;
                    return;
                }
                string str = null;
                try
                {
                    // The content type is looked up under three spellings of the header name. If
                    // none is present, str stays null and the response is treated as a stream.
                    str = response.Headers["content-type"];
                    if (str == null)
                    {
                        str = response.Headers["Content_Type"];
                    }
                    if (str == null)
                    {
                        str = response.Headers["CONTENT_TYPE"];
                    }
                }
                catch (NullReferenceException)
                {
                }
                // Every other pending probe is aborted once this one has a response.
                this.ClearActiveConnections();
                // HTML and the listed playlist MIME types mean the body is itself a playlist, so
                // it is parsed recursively. Anything else, including a missing content type, is
                // taken as the audio stream.
                if ((str != null) && (str.Contains("text/html") || ((((str.Contains("video/x-ms-asf") || str.Contains("audio/x-ms-asf")) || (str.Contains("audio/x-scpls") || str.Contains("audio/x-mpegurl"))) || (str.Contains("audio/x-ms-asx") || str.Contains("audio/x-ms-wax"))) || (str.Contains("video/x-ms-wvx") || str.Contains("audio/mpegurl")))))
                {
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    string playlistString = reader.ReadToEnd();
                    this.parsePlaylist(playlistString);
                }
                else
                {
                    // ResponseUri gives the final address after any redirect. The item goes into
                    // the queue that was captured when the request was made.
                    AudioItem item = new IcecastAudioItem(response.ResponseUri.AbsoluteUri, this.mName, this.mMetaDataUri, "forceStream");
                    asyncState.queue.Enqueue(item);
                    // Unless the playlist is already PLAYING, State is set to START and completion
                    // is raised, which also stops the timeout timer.
                    if (base.State != PlaylistState.PLAYING)
                    {
                        base.State = PlaylistState.START;
                        this.ThrowPlayListRefreshCompleteEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Fires 10 seconds after a playlist download if no completion has stopped it. A playlist
        /// still in START or STOPPED then has its probes aborted and moves to ERROR.
        /// </summary>
        private void UrlTimeoutTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Stop();
            Logger.Log.Logger.Log("[UrlTimeoutTimer_Tick]\t\tTimer.Stopped!()");
            if (base.State == PlaylistState.START || base.State == PlaylistState.STOPPED)
            {
                ClearActiveConnections();
                base.State = PlaylistState.ERROR;
            }
        }

        private void ClearActiveConnections()
        {
            if (this.mActiveConnections != null)
            {
                for (int i = 0; i < this.mActiveConnections.Count; i++)
                {
                    this.mActiveConnections[i].Abort();
                }
                this.mActiveConnections.Clear();
            }
        }

        private void playOrParse(string url, bool forceMediaElement = false)
        {
            if (forceMediaElement || url.StartsWith("mms://", StringComparison.OrdinalIgnoreCase) || url.EndsWith(".asf", StringComparison.OrdinalIgnoreCase))
            {
                this.ClearActiveConnections();
                AudioItem item = new IcecastAudioItem(url, this.mName, this.mMetaDataUri, "forceMediaElement");
                this.mItems.Enqueue(item);
                if ((base.State != PlaylistState.PLAYING) && (base.State != PlaylistState.START))
                {
                    base.State = PlaylistState.START;
                    this.ThrowPlayListRefreshCompleteEvent();
                }
            }
            else
            {
                try
                {
                    // Any other URL is probed, and the callback receives the request together with
                    // the current queue. An exception while creating or starting the request drops
                    // this URL.
                    HttpWebRequest request = WebRequest.CreateHttp(new Uri(url));
                    RequestAndQueue state = new RequestAndQueue(request, this.mItems);
                    request.BeginGetResponse(new AsyncCallback(this.parsePlaylistHelper), state);
                    this.mActiveConnections.Add(request);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Pairs a probe request with the queue its resolved item should join; it is passed as the
        /// async state.
        /// </summary>
        private class RequestAndQueue
        {
            public Queue<AudioItem> queue;
            public HttpWebRequest request;

            public RequestAndQueue(HttpWebRequest request, Queue<AudioItem> queue)
            {
                this.request = request;
                this.queue = queue;
            }
        }
    }
}
